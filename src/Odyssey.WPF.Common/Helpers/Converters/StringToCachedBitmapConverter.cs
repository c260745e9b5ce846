/*
 * Turns a file path into a frozen BitmapImage, returning null for an empty path, a missing file or
 * one that fails to load, so the binding shows nothing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Odyssey.WPF.Common.Helpers.Converters
{
    /// <summary>
    /// 로컬 파일 경로(ImageSource)를 BitmapImage로 변환.
    /// CacheOption=OnLoad + Freeze로 로드 시점에 메모리로 읽어 파일을 잡아두지 않는다.
    /// </summary>
    public class StringToCachedBitmapConverter : IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string? path = value as string;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // Skipping the image cache makes a file replaced at the same path load fresh
                // instead of reusing an earlier decoded copy.
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                // A relative path throws here and lands in the catch, giving null.
                bitmap.UriSource = new Uri(path, UriKind.Absolute);
                bitmap.EndInit();
                // Freezing makes the bitmap read-only, so it can be used from threads other than
                // the one that created it.
                bitmap.Freeze();
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
