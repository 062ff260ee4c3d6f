using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;
using FileViewModel = Milavo.OfflineApp.ViewModels.FileViewModel;
using System.Windows;

namespace Milavo.OfflineApp.ViewModels
{
	public class ImageConverter : IValueConverter
	{
		/// <summary>
		/// Accepts a path string or a FileViewModel; a missing file yields UnsetValue so the
		/// binding falls back.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var path = value as string;

			if (value is FileViewModel)
			{
				if (!(value as FileViewModel).IsFileFound)
					return DependencyProperty.UnsetValue;

				path = (value as FileViewModel).FilePath;
			}

			if (path != null && File.Exists(path))
			{
				// new Uri throws if the path is not absolute.
				var source = new Uri(path);

				var bi3 = new BitmapImage();

				bi3.BeginInit();
				bi3.UriSource = source;
				// OnLoad reads the image fully at EndInit, so the file is not held open
				// afterwards.
				bi3.CacheOption = BitmapCacheOption.OnLoad;
				bi3.EndInit();

				return bi3;
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
        }
    }
}
