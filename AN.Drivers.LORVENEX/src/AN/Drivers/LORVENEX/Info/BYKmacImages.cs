/*
 * Serializable holder for an images folder path and four image strings named by geometry; nothing
 * checks that they exist.
 */
#pragma warning disable 1591    // Missing XML comments warning
namespace AN.Drivers.LORVENEX.Info
{
    [System.Serializable]
    public class BYKmacImages
    {
        public string ImagesPath { get; set; }

        public string ImageDiffuse8 { get; set; }

        public string Image15 { get; set; }

        public string Image45 { get; set; }

        public string Image75 { get; set; }
    }
}
