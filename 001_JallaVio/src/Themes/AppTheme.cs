/*
 * Carries the ThemeManager theme id that one app theme stands for.
 */
namespace JallaVio.Themes
{
    public class AppTheme
    {
        public ThemeManager.Themes ThemeId { get; set; }
        public AppTheme()
        {

        }
    }
}
