// Stand-in for the image-prediction service: scores a photo against one reference image per tag.
namespace Server
{
    public static class Prediction
    {
        /// <summary>
        /// For each reference image (its file name without extension is the tag), the share of byte
        /// positions at which the photo and the reference are equal, over the longer of the two;
        /// most probable first.
        /// </summary>
        public static IEnumerable<object> Predict(byte[] photo, string tagsFolder)
        {
            return Directory.GetFiles(tagsFolder).OrderBy(f => f, StringComparer.Ordinal)
                .Select(file =>
                {
                    var reference = File.ReadAllBytes(file);
                    int length = Math.Max(photo.Length, reference.Length);
                    int equal = 0;
                    for (int i = 0; i < Math.Min(photo.Length, reference.Length); i++)
                    {
                        if (photo[i] == reference[i]) equal++;
                    }
                    return new { tagName = Path.GetFileNameWithoutExtension(file), probability = length == 0 ? 0.0 : (double)equal / length };
                })
                .OrderByDescending(p => p.probability)
                .ToList();
        }
    }
}
