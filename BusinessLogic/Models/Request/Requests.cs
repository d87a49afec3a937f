/*
 * Request bodies that are posted as JSON. PickSaveRequest carries a match id, the chosen team and
 * an integer point margin. SaveCustomAnswerRequest carries a round and a selection, and
 * PickListRequest an optional round id. UserService posts UpdatePasswordRequest to updatepassword,
 * and posts RegisterRequest to both register and registernz.
 */
using System;

namespace ElsaVel.BusinessLogic.Models.Request
{
    public class PickSaveRequest
    {
        public Guid MatchId { get; set; }
        public int TeamId { get; set; }
        public int PointMargin { get; set; }
    }

    public class SaveCustomAnswerRequest
    {
        public Guid RoundId { get; set; }
        public int Selection { get; set; }
    }

    public class PickListRequest
    {
        public Guid? RoundId { get; set; }
    }

    public class UpdatePasswordRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
    }

    public class RegisterRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string ClubLorsalixNumber { get; set; }
        public string StateStr { get; set; }
        public string UserTypeStr { get; set; }
        // 1 Australia, 2 New Zealand
        public int CountryCode { get; set; }
        public bool? IsMember { get; set; }
        public bool? JoinMember { get; set; }
    }
}
