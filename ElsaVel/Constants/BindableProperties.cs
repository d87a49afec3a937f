/*
 * Exposes new Fonts and Colors instances together through one settable object.
 */
namespace ElsaVel.Constants
{
    public class BindableProperties
    {
        public Fonts Fonts { get; set; } = new Fonts();

        public Colors Colors { get; set; } = new Colors();
    }
}
