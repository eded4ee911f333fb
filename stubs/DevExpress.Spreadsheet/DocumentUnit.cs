// Stand-in for DevExpress.Office.DocumentUnit: the unit a workbook measures its layout in. The cell
// values this stand-in keeps do not depend on it.
namespace DevExpress.Office
{
    public enum DocumentUnit { Document, Point }
}
