/*
 * Turns a path string or a FileViewModel into a BitmapImage for WPF binding. When no existing file
 * is found it returns DependencyProperty.UnsetValue, so the binding falls back to its default.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Milavo.OfflineApp.ViewModels
{
	public class ImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var path = value as string;

			if (value is FileViewModel file)
			{
				if (!file.IsFileFound)
					return DependencyProperty.UnsetValue;

				path = file.FilePath;
			}

			if (path != null && File.Exists(path))
			{
				var source = new Uri(path);

				var bitmap = new BitmapImage();

				bitmap.BeginInit();
				bitmap.UriSource = source;
				// OnLoad reads the whole image during EndInit, so the file is not held open
				// afterwards.
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.EndInit();

				return bitmap;
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
        }
    }
}
