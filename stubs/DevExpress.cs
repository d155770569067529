// Stand-in for DevExpress (WinForms layout, editors and XPO), which no registry here serves: plain
// classes with the members the code calls, doing no drawing.
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace DevExpress.XtraLayout
{
    public enum TextAlignModeItem { CustomSize }

    public enum SizeConstraintsType { Custom }

    public class LayoutControlItem
    {
        public TextAlignModeItem TextAlignMode { get; set; }
        public int TextToControlDistance { get; set; }
        public Size TextSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public Size MaxSize { get; set; }
        public Size MinSize { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum SearchMode { AutoComplete }

    public class LookUpColumnInfo
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.XtraEditors.Controls;

    public class LookUpEdit
    {
        public LookUpEditProperties Properties { get; } = new LookUpEditProperties();
    }

    public class LookUpEditProperties
    {
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }
        public List<LookUpColumnInfo> Columns { get; } = new List<LookUpColumnInfo>();
        public object DataSource { get; set; }
        public SearchMode SearchMode { get; set; }
        public void BestFit() { }
    }
}

namespace DevExpress.Xpo
{
    public class UnitOfWork
    {
        public IDbConnection Connection { get; set; }
    }
}

// Namespaces the code imports but calls nothing from: only the namespace stands in.
namespace DevExpress.Utils.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.XtraRichEdit.Fields.Expression
{
    internal static class NamespaceMarker
    {
    }
}
