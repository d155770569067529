namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// A label template (.repx) kept as its bytes.
    /// </summary>
    public class RepxItem
    {
        public string Name { get; set; }
        public byte[] Bytes { get; set; }
    }
}
