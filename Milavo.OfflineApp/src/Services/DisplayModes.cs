/*
 * Two distinct modes, Study (value 0) and Challenge (value 1).
 */
namespace Milavo.OfflineApp.Services
{
    public enum DisplayModes
    {
        Study,
        Challenge
    }
}
