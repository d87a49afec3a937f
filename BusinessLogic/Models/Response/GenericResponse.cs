/*
 * Success flag and message; HttpCaller.Post builds a failed one when the post itself fails.
 */
namespace ElsaVel.BusinessLogic.Models.Response
{
    public class GenericResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
