using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных коллекции.
    /// </summary>
    public class GalleryData : ControlData
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public GalleryData()
        {
            // Все выполняется в базовом классе.
        }

        #endregion Конструкторы

        #region Свойства

        /// <summary>
        /// Получает или задает выделенный элемент.
        /// </summary>
        public GalleryItemData SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Compared with !=, so assigning the current item again raises no PropertyChanged.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    // The name string must match the property name exactly, or bindings to
                    // SelectedItem are not refreshed.
                    OnPropertyChanged(new PropertyChangedEventArgs("SelectedItem"));
                }
            }
        }
        /// <summary>
        /// Получает или задает выделенный элемент.
        /// </summary>
        private GalleryItemData _selectedItem;

        /// <summary>
        /// Получает или задает значения, определяющее, разрешена ли фильтрация элементов по заголовку.
        /// </summary>
        public bool CanUserFilter
        {
            get { return _canUserFilter; }
            set
            {
                // Raising the event only on a real change keeps bound ribbon controls from
                // re-reading the same value.
                if (_canUserFilter != value)
                {
                    _canUserFilter = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("CanUserFilter"));
                }
            }
        }
        /// <summary>
        /// Получает или задает значения, определяющее, разрешена ли фильтрация элементов по заголовку.
        /// </summary>
        private bool _canUserFilter;

        #endregion Свойства
    }

    /// <summary>
    /// Предоставляет модель данных коллекции.
    /// </summary>
    public class GalleryData<T> : ControlData
    {
        #region Свойства

        /// <summary>
        /// Получает или задает коллекцию групп элементов галереи.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<GalleryCategoryData<T>> CategoryDataCollection
        {
            // Created on first read and has no setter, so the collection instance never changes
            // afterwards. Bindings follow its contents through ObservableCollection notifications.
            get { return _categoryDataCollection ?? (_categoryDataCollection = new ObservableCollection<GalleryCategoryData<T>>()); }
        }
        /// <summary>
        /// Получает или задает коллекцию групп элементов галереи.
        /// </summary>
        private ObservableCollection<GalleryCategoryData<T>> _categoryDataCollection;

        /// <summary>
        /// Получает или задает модель данных по умолчанию.
        /// </summary>
        public T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Static object.Equals is used because T may be a value type or null. Two nulls
                // count as equal, and a value-type T is boxed for the comparison.
                if (!Equals(value, _selectedItem))
                {
                    _selectedItem = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("SelectedItem"));
                }
            }
        }
        /// <summary>
        /// Получает или задает модель данных по умолчанию.
        /// </summary>
        private T _selectedItem;

        /// <summary>
        /// Получает или задает значения, определяющее, разрешена ли фильтрация элементов по заголовку.
        /// </summary>
        public bool CanUserFilter
        {
            get { return _canUserFilter; }
            set
            {
                // Same pattern as the non-generic class: the event is raised only when the flag
                // actually changes.
                if (_canUserFilter != value)
                {
                    _canUserFilter = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("CanUserFilter"));
                }
            }
        }
        /// <summary>
        /// Получает или задает значения, определяющее, разрешена ли фильтрация элементов по заголовку.
        /// </summary>
        private bool _canUserFilter;

        #endregion Свойства
    }
}
