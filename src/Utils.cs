/*
 * Helpers for the label UI: resolving an image from the local download folders first and embedded
 * resources second, requesting a runtime permission, computing a crop rectangle, and choosing the
 * locale-specific resource file name. The drive-folder constants name the same Images/Big and
 * Images/Small folders that UpdatesLoader writes downloaded images into.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using EcoLabelIntern.Resx;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace EcoLabelIntern
{
    public static class Utils
    {
        public static string resPrefix = "EcoLabelIntern.";
        public static string strDefaultResourceFileName = "EcolabelsResource.xml";

        public const string SmallImgResFolder = "Images.Small.";
        public const string BigImgResFolder = "Images.Big.";

        public const string SmallImgDriveFolder = "/Images/Small/";
        public const string BigImgDriveFolder = "/Images/Big/";

        /// <summary>
        /// A blank name gives null. A downloaded file takes precedence; otherwise an
        /// embedded-resource source is returned without checking that the resource exists.
        /// </summary>
        public static ImageSource GetImageSource(string imgName, bool isBig)
        {
            if (string.IsNullOrWhiteSpace(imgName))
            {
                return null;
            }
            //grab image from user data folder in first place
            if (isBig)
            {
                string strLocalPathBig = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + BigImgDriveFolder+imgName;
                if(File.Exists(strLocalPathBig))
                {
                    return ImageSource.FromFile(strLocalPathBig);
                }
            }
            else
            {
                string strLocalPathSmall = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + SmallImgDriveFolder+imgName;
                if (File.Exists(strLocalPathSmall))
                {
                    return ImageSource.FromFile(strLocalPathSmall);
                }
            }
            ImageSource imageSource = null;
            if(isBig)
            {
                imageSource = ImageSource.FromResource(Utils.resPrefix + Utils.BigImgResFolder + imgName, typeof(Utils).Assembly);
            }
            else
            {
                imageSource = ImageSource.FromResource(Utils.resPrefix + Utils.SmallImgResFolder + imgName, typeof(Utils).Assembly);
            }
            return imageSource;
        }

        public static ImageSource GetImageSource(string fileName)
        {
            return ImageSource.FromFile(fileName);
        }

        /// <summary>
        /// Returns true only if the final status is Granted. When the status is not granted, it
        /// shows the rationale alert if the platform asks for one, then requests the permission. If
        /// the result lacks the key, the original status is kept.
        /// </summary>
        public static async Task<bool> RequestPermission(this Page page, Permission permission, string alertTitle, string alertText)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
                {
                    await page.DisplayAlert(alertTitle, alertText, "OK");
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                //Best practice to always check that the key exists
                if (results.ContainsKey(permission))
                    status = results[permission];

            }
            if (status == PermissionStatus.Granted)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string ApplicationLabel
        {
            get
            {
                return AppResources.ApplicationTitle;
            }
        } 

        /// <summary>
        /// Integer arithmetic throughout. Example: width 1000, height 2000 gives topBar 100,
        /// rightMargin 900, cutSize 400, top 600, bottom 1400, so the result is (100, 600, 800,
        /// 800). With an odd span the width can exceed the height by one.
        /// </summary>
        public static Tuple<int, int, int, int> GetCroppedCoordinates(int width, int height)
        {
            //Portrait
            var verticalCenter = height / 2;
            var horisontalCenter = width / 2;
            var topBarHeight = width / 10;
            var rightMargin = width - topBarHeight;
            var cutSize = (rightMargin - topBarHeight) / 2;
            var topcutPoint = verticalCenter - cutSize;
            var bottomCutPoint = verticalCenter + cutSize;
            //portrait values
            return Tuple.Create(topBarHeight,    // Startpoint - x
                                topcutPoint,    // Startpoint - y
                                rightMargin - topBarHeight,   //Width
                               bottomCutPoint - topcutPoint);    // Height
        }

        /// <summary>
        /// A null culture, or any culture name containing "en", gives the default file. Otherwise
        /// the first up to three lowercased characters are used with a trailing '_' or '-' trimmed,
        /// e.g. "fr-FR" becomes "fr-", then "fr", then EcolabelsResource_fr.xml.
        /// </summary>
        public static string	GetFileNameWithLocale()
        {
            var ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            string strFileName = "";
            if (ci == null || ci.Name.ToLower().Contains("en")) //English or smth odd
            {
                strFileName = strDefaultResourceFileName;
            }
            else
            {
                // Names of two characters or fewer are used whole, so Substring never runs past
                // the end.
                int nLength = ci.Name.Length > 2 ? 3 : ci.Name.Length;
                strFileName = "EcolabelsResource_" + (ci.Name.ToLower().Substring(0, nLength).TrimEnd('_', '-'))+ ".xml";
            }
            return strFileName;
        }
    }
}
