/*
 * Keeps the locale-specific ecolabel XML info file and the images it references up to date in the
 * app's local data folder. CheckAndDownload downloads only when the local file is missing or the
 * server reports a newer last-modified time, while Download always fetches. Both then mark the
 * data store uninitialized so it reloads. DownloadInfo saves the XML, parses it for images that
 * are neither embedded resources nor already on disk, and fetches those into Images/Big and
 * Images/Small. Exceptions are caught at the two public entry points and reported as an analytics
 * event instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using EcoLabelIntern.Services;
using YandexMetricaPCL;

namespace EcoLabelIntern
{
    class UpdatesLoader
    {
        public async Task	CheckAndDownload(IDataStore dataStore)
        {
            // Declared outside the try so the catch can report it; it stays empty if the failure
            // happens before the URL is built.
            string url = "";
            try
            {
                FileLoader fl = new FileLoader();

                string infoFileName = Utils.GetFileNameWithLocale();
                url = fl.InfoFileUrl + infoFileName;
                string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), infoFileName);
                // A missing local file short-circuits the check, so no last-modified request is
                // made in that case.
                if(await NeedToDownloadNewELinfo(fl, localPath, url))
                {
                    await DownloadInfo(fl, infoFileName, url, localPath);
                    // Reached only if DownloadInfo finished without throwing; after a failed
                    // download the store keeps its current state.
                    dataStore.SetUninitialized();
                }
            }
            catch (Exception ex)
            {
                YandexMetrica.Implementation.ReportEvent("Exception during http GET request to url: " + url + ", exception: " + ex.ToString());
            }
        }
        /// <summary>
        /// Same flow as CheckAndDownload but without the freshness check, so the file and any
        /// missing images are always fetched.
        /// </summary>
        public async Task	Download(IDataStore dataStore)
        {
            string url = "";
            try
            {
                FileLoader fl = new FileLoader();

                string infoFileName = Utils.GetFileNameWithLocale();
                url = fl.InfoFileUrl + infoFileName;
                string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), infoFileName);

                await DownloadInfo(fl, infoFileName, url, localPath);
                dataStore.SetUninitialized();
            }
            catch (Exception ex)
            {
                YandexMetrica.Implementation.ReportEvent("Exception during http GET request to url: " + url + ", exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// True when there is no local copy or the server time is strictly later than the local
        /// write time; equal times give false.
        /// </summary>
        async Task<bool> NeedToDownloadNewELinfo(FileLoader fl, string localPath, string url)
        {
            if(!File.Exists(localPath))
            {
                return true;
            }
            DateTime dt = await fl.GetLastModifiedDate(url);
            var localTime = File.GetLastWriteTimeUtc(localPath);
            if(dt > localTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Images are scanned only from the locale file's content, and only when that content is
        /// not blank. The default file is fetched afterwards even if the locale download returned
        /// nothing, and its images are not scanned.
        /// </summary>
        async Task	DownloadInfo(FileLoader fl, string infoFileName, string url, string localPath)
        {
            string content = await fl.DownloadAndSaveInfoFile(url, localPath);
            if(!string.IsNullOrWhiteSpace(content))
            {
                await LoadAndSaveImages(fl, content);
            }
            // When the locale file already is the default file, this skip avoids downloading the
            // same file twice.
            if (infoFileName != Utils.strDefaultResourceFileName)
            {
                string urlDef = fl.InfoFileUrl + Utils.strDefaultResourceFileName;
                string localPathDef = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Utils.strDefaultResourceFileName);
                await fl.DownloadAndSaveInfoFile(urlDef, localPathDef);
            }
        }

        async Task LoadAndSaveImages(FileLoader fl, string content)
        {
            var imgLists = CheckImagesFilesExistanse(content);
            var strBigImagesPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Images/Big";
            // Existence is checked once; each folder is created lazily just before its first
            // accepted file, so nothing is created when there is nothing to fetch.
            bool bBigImagesPathExists = Directory.Exists(strBigImagesPath);
            var strSmallImagesPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Images/Small";
            bool bSmallImagesPathExists = Directory.Exists(strSmallImagesPath);
            foreach (string fileName in imgLists.Item1)
            {       
                string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+"/Images/Big", fileName);
                // File names come from the downloaded XML, so a name such as "../x.png" that
                // resolves outside Images/Big is skipped rather than written.
                if (!IsInsideFolder(strBigImagesPath, localPath))
                {
                    continue;
                }
                if (!bBigImagesPathExists)
                {
                    Directory.CreateDirectory(strBigImagesPath);
                    bBigImagesPathExists = true;
                }
                string url = fl.BigImagesUrl + fileName;
                await fl.DownloadAndSaveImgFile(url, localPath);
            }
            foreach (string fileName in imgLists.Item2)
            {
                string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+"/Images/Small", fileName);
                if (!IsInsideFolder(strSmallImagesPath, localPath))
                {
                    continue;
                }
                if (!bSmallImagesPathExists)
                {
                    Directory.CreateDirectory(strSmallImagesPath);
                    bSmallImagesPathExists = true;
                }
                string url = fl.SmallImagesUrl + fileName;
                await fl.DownloadAndSaveImgFile(url, localPath);
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // The trailing separator stops a sibling such as ".../Images/BigX" from matching
            // ".../Images/Big". The comparison is ordinal and therefore case-sensitive.
            string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns (big, small) lists of names that still need downloading: those referenced in the
        /// XML that are neither embedded resources nor present in the local image folders.
        /// </summary>
        Tuple<IEnumerable<string>, IEnumerable<string>> CheckImagesFilesExistanse(string content)
        {
            List<string> bigFileToDownload = new List<string>();
            List<string> smallFileToDownload = new List<string>();
            List<string> bigFileNames = new List<string>();
            List<string> smallFileNames = new List<string>();
            // Each Ecolabel gives its SmallImageName text, or null if absent, and the text of
            // every Image under Images, or an empty array without Images. Malformed XML throws
            // here and propagates to the caller's catch.
            var ecolabelResults = XDocument.Parse(content).Descendants("Ecolabel").Select(x => new { SmallImageFileName = x.Element("SmallImageName")?.Value, ImageNames = x.Element("Images") == null ? new string[0] : ConvertToStrings(x.Element("Images").Descendants("Image")) });
            var assembly = GetType().Assembly;
            var smallImagePrefix = assembly.GetName().Name+".Images.Small.";
            var bigImagePrefix = assembly.GetName().Name + ".Images.Big.";
            var resNames = assembly.GetManifestResourceNames();
            List<string> bigImages = new List<string>();
            List<string> smallImages = new List<string>();

            foreach (string resName in resNames)
            {
                if (resName.StartsWith(smallImagePrefix))
                {
                    string shortName = resName.Substring(smallImagePrefix.Length);
                    smallImages.Add(shortName);
                }
            }
            foreach (string resName in resNames)
            {
                if (resName.StartsWith(bigImagePrefix))
                {
                    string shortName = resName.Substring(bigImagePrefix.Length);
                    bigImages.Add(shortName);
                }
            }
            // Names already embedded are dropped here. Duplicates across ecolabels are not
            // removed, so a name listed twice stays in the list twice.
            foreach (var ecoResult in ecolabelResults)
            {
                //All images
                foreach (var imgResult in ecoResult.ImageNames)
                {
                    if(!bigImages.Contains(imgResult))
                    {
                        bigFileNames.Add(imgResult);
                    }
                }
                //SmallImage
                if (!string.IsNullOrWhiteSpace(ecoResult.SmallImageFileName))
                {
                    if(!smallImages.Contains(ecoResult.SmallImageFileName))
                    {
                        smallFileNames.Add(ecoResult.SmallImageFileName);
                    }
                }
            }

            // A second filter drops names already saved locally by an earlier download.
            foreach (string fname in smallFileNames)
            {
                string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Images/Small", fname);
                if (!File.Exists(localPath))
                {
                    smallFileToDownload.Add(fname);
                }
            }
            foreach (string fname in bigFileNames)
            {
                string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Images/Big", fname);
                if (!File.Exists(localPath))
                {
                    bigFileToDownload.Add(fname);
                }
            }
            return Tuple.Create(bigFileToDownload.AsEnumerable(), smallFileToDownload.AsEnumerable());
        }

        /// <summary>
        /// Collects each element's text Value in document order.
        /// </summary>
        string[]	ConvertToStrings(IEnumerable<XElement> elements)
        {
            List<string>	ls = new List<string>();
            foreach(var el in elements)
            {
                ls.Add(el.Value);
            }
            return ls.ToArray();
        }
    }
}
