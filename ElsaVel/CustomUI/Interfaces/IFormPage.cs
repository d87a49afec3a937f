namespace ElsaVel.CustomUI.Interfaces
{
    /// <summary>
    /// Boostrap content page.
    /// </summary>
    public interface IFormPage
    {
        void SetupEvents();

        /// <summary>
        /// The interface sets no call order between this and SetupEvents.
        /// </summary>
        void SetupFonts();
    }
}
