/*
 * Ribbon gallery category data whose item collection is created on first read, so callers and
 * bindings never get null from it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Brarevan.Shell.ViewModel.Ribbon
{
	public class GalleryCategoryData<T> : ControlData
	{
		#region **** Properties ****

		private ObservableCollection<T> _galleryItemDataCollection;
		/// <summary>
		/// Content makes designer serialization save the collection's items, since the property has
		/// no setter.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ObservableCollection<T> GalleryItemDataCollection
		{
			get
			{
				if (_galleryItemDataCollection == null)
				{
					_galleryItemDataCollection = new ObservableCollection<T>();
				}
				return _galleryItemDataCollection;
			}
		}

		#endregion
	}
}
