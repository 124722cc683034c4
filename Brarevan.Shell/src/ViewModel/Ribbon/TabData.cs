namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных вкладки ленты (контекст данных вкладки; заголовок задает разметка).
    /// </summary>
    public class TabData
    {
    }
}
