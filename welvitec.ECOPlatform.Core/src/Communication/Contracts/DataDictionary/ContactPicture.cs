namespace welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary
{
    /// <summary>A contact picture as ARGB pixels, row by row, Width × Height.</summary>
    public class ContactPicture
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int[] Pixels { get; set; }
    }
}
