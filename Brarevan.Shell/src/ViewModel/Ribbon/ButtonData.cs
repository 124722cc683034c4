/*
 * Ribbon button view model; adds nothing to ControlData.
 */
namespace Brarevan.Shell.ViewModel.Ribbon
{
    public class ButtonData : ControlData
    {
        public ButtonData()
        {
        }
    }
}
