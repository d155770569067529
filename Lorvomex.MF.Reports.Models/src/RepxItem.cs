using DevExpress.XtraReports.UI;

namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// A label template (.repx) kept as its bytes, with the report its layout is loaded into.
    /// </summary>
    public class RepxItem
    {
        public string Name { get; set; }
        public byte[] Bytes { get; set; }
        public XtraReport XtraReport { get; set; }
    }
}
