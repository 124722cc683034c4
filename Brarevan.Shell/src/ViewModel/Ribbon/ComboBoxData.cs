namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных выпадающего списка; его элементы задает связанная коллекция.
    /// </summary>
    public class ComboBoxData : ControlData
    {
    }
}
