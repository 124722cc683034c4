using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls.Ribbon;

namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Представляет элемент.
    /// </summary>
    public class QatItem
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public QatItem() {}

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public QatItem(object instance, bool isSplitHeader)
        {
            // Instance and IsSplitHeader are hidden from designer serialization, so only
            // ControlIndices is persisted by the designer.
            Instance = instance;
            IsSplitHeader = isSplitHeader;
        }

        #endregion Конструкторы

        #region Свойства

        /// <summary>
        /// Получает или задает список, содержащий используемые индексы элементов управления.
        /// </summary>
        public Int32Collection ControlIndices
        {
            // Created on first read, so the getter never returns null.
            get { return _controlIndices ?? (_controlIndices = new Int32Collection()); }
            // Null is accepted here; the next read then replaces it with a new empty collection.
            set { _controlIndices = value; }
        }

        /// <summary>
        /// Получает или задает список, содержащий используемые индексы элементов управления.
        /// </summary>
        private Int32Collection _controlIndices;

        /// <summary>
        /// Получает или задает объект.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Instance { get; set; }

        /// <summary>
        /// Получает или задает значение, показывающее, является заголовок составным.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSplitHeader { get; set; }

        #endregion Свойства
    }
}
