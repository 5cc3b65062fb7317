/*
 * Loads eco-labels, quality groups and product categories from one XML document on first use, then
 * serves them from in-memory lists. Each public getter checks isInitialized and calls Initialize
 * when it is false. Initialize gets a stream from GetInfoStream, parses it with LINQ to XML and
 * replaces the three lists. GetInfoStream prefers a locally saved file, then an embedded resource
 * with a locale-specific name, then the default resource. SetUninitialized clears the flag, so the
 * next getter call re-reads whatever source GetInfoStream then picks. The lock wraps only the
 * writes to the flag; the check in each getter and the load itself run outside it.
 */
using EcoLabelIntern;
using EcoLabelIntern.Models;
using EcoLabelIntern.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace EcoLabelsPro.Services
{
    public class DataStore : IDataStore
    {
        /// <summary>
        /// The three lists start empty, and Initialize replaces each one wholesale rather than
        /// appending to it.
        /// </summary>
        private List<EcoLabel> allEcolabels = new List<EcoLabel>();
        private List<QualityGroup> allQualityGroups = new List<QualityGroup>();
        private List<ProductCategory> allProductCategs = new List<ProductCategory>();
        private bool isInitialized = false;
        static object locker = new object();

        public EcoLabel GetEcoLabel(string id)
        {
            if (!isInitialized)
            {
                Initialize();
            }

            // Returns null when no label has this id; the match is exact and case-sensitive.
            return allEcolabels.FirstOrDefault(el => el.Id == id);
        }

        public async Task<IEnumerable<EcoLabel>> GetEcoLabelsAsync()
        {
            if (!isInitialized)
            {
                Initialize();
            }
            // The load runs synchronously before this line, and Task.FromResult only wraps the
            // list that is already held. It returns the same list instance as the field, not a
            // copy.
            return await Task.FromResult(allEcolabels);
        }

        public IEnumerable<QualityGroup> GetQualityGroups()
        {
            if (!isInitialized)
            {
                Initialize();
            }

            return allQualityGroups;
        }
        public IEnumerable<ProductCategory> GetProductCategories()
        {
            if (!isInitialized)
            {
                Initialize();
            }

            return allProductCategs;
        }

        void SetInitialized()
        {
            lock (locker)
            {
                isInitialized = true;
            }
        }

        public void SetUninitialized()
        {
            lock (locker)
            {
                isInitialized = false;
            }
        }

        /// <summary>
        /// The flag is set only after all three lists are parsed. If parsing throws, the exception
        /// propagates and the finally block still closes the stream. The flag then stays false, so
        /// the next getter call retries the load, but lists assigned before the failure keep their
        /// new contents.
        /// </summary>
        void Initialize()
        {
            var stream = GetInfoStream();
            try
            {
                XDocument doc = XDocument.Load(stream);
                // Descendants matches Ecolabel elements at any depth. The Id attribute and the
                // Name, Descr and SiteUrl elements are required, because .Value on a missing one
                // throws NullReferenceException. The other fields fall back to null, false or an
                // empty array. Convert.ToBoolean accepts "true" or "false" in any letter case and
                // throws FormatException on other text.
                var ecolabels = from s in doc.Descendants("Ecolabel")
                                select new EcoLabel
                                {
                                    Id = s.Attribute("Id").Value,
                                    Name = s.Element("Name").Value,
                                    Description = s.Element("Descr").Value,
                                    SiteUrl = s.Element("SiteUrl").Value,
                                    Provider = s.Element("Provider")?.Value,
                                    RecTag = s.Element("RecTag")?.Value,
                                    IsRecommended = s.Element("IsRecommended") != null ? Convert.ToBoolean(s.Element("IsRecommended").Value) : false,
                                    ProductCatIds = (s.Element("ProductCats") == null) ? new string[0] : ConvertToStrings(s.Element("ProductCats").Descendants("ProdCatId")),
                                    QualityGroupId = s.Element("QualityGroupId")?.Value,
                                    SmallImageFileName = s.Element("SmallImageName")?.Value,
                                    ImageNames = (s.Element("Images") == null) ? new string[0] : ConvertToStrings(s.Element("Images").Descendants("Image")),
                                    Country = s.Element("Country")?.Value,
                                    IsHidden = s.Element("IsHidden") != null ? Convert.ToBoolean(s.Element("IsHidden").Value) : false,
                                };
                // ToList runs the deferred query here, so a missing required element throws at
                // this point, before allEcolabels is replaced.
                allEcolabels = ecolabels.ToList();

                // Each Group needs an Id attribute and Name, Description and Image elements; only
                // IsHidden is optional, defaulting to false.
                var qualityGroups = from qg in doc.Descendants("Group")
                                    select new QualityGroup
                                    {
                                        Id = qg.Attribute("Id").Value,
                                        Name = qg.Element("Name").Value,
                                        Description = qg.Element("Description").Value,
                                        ImageName = qg.Element("Image").Value,
                                        IsHidden = (qg.Element("IsHidden") != null) ? Convert.ToBoolean(qg.Element("IsHidden").Value) : false
                                    };
                allQualityGroups = qualityGroups.ToList();

                // A ProductCategory needs all three values: the Id attribute and the Name and
                // Image elements.
                var productCategories = from pc in doc.Descendants("ProductCategory")
                                        select new ProductCategory
                                        {
                                            Id = pc.Attribute("Id").Value,
                                            Name = pc.Element("Name").Value,
                                            ImageName = pc.Element("Image").Value
                                        };
                allProductCategs = productCategories.ToList();

                SetInitialized();
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// A file under LocalApplicationData with the locale-specific name takes precedence over
        /// anything embedded. Embedded resources are looked up as "EcoLabelIntern." plus the file
        /// name. If that resource is absent, the default resource name is tried, and the result is
        /// null when that one is missing too.
        /// </summary>
        private static Stream GetInfoStream()
        {
            string fileName = Utils.GetFileNameWithLocale();
            string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
            if (File.Exists(localPath))
            {
                return File.OpenRead(localPath);
            }
            else
            {
                var assembly = typeof(DataStore).GetTypeInfo().Assembly;
                var resourcePrefix = "EcoLabelIntern.";
                var stream = assembly.GetManifestResourceStream(resourcePrefix + fileName);
                if (stream == null)
                {
                    fileName = Utils.strDefaultResourceFileName;
                    stream = assembly.GetManifestResourceStream(resourcePrefix + fileName);
                }
                return stream;
            }
        }

        /// <summary>
        /// Collects the inner text of each element in document order; empty input gives an empty
        /// array.
        /// </summary>
        string[] ConvertToStrings(IEnumerable<XElement> elements)
        {
            List<string> values = new List<string>();
            foreach (var el in elements)
            {
                values.Add(el.Value);
            }
            return values.ToArray();
        }

        public EcoLabel GetByRecTag(string recTag)
        {
            if (!isInitialized)
            {
                Initialize();
            }

            // Both sides are lowercased with the current culture, so "ABC" matches a stored "abc".
            // Labels without a RecTag never match because of the null-conditional operator, and
            // recTag itself must not be null.
            return allEcolabels.FirstOrDefault(el => el.RecTag?.ToLower() == recTag.ToLower());
        }
    }
}
