namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных пункта меню.
    /// </summary>
    public class MenuItemData : ControlData
    {
    }
}
