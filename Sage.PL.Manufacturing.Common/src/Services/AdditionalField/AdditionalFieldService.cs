/*
 * DevExpress layout and lookup helpers. PrepareCaption wraps a caption into 35-character lines and
 * sizes its layout item to the line count. LoadLookupFromQuery fills a lookup editor from an SQL
 * query. Errors are swallowed: PrepareCaption then returns the text unchanged, and a failed lookup
 * load is ignored.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors.Controls;


namespace Sage.PL.Manufacturing.Common.Services.AdditionalField
{
    public class AdditionalFieldService
    {
        public static String PrepareCaption(String str, ref LayoutControlItem layoutControlItem)
        {
            String result = "";
            Int32 requiredLength = 35; //ilość znaków przy 480px
            try
            {
                //Odbijanie tekstu co requiredLength znak
                Int32 txtLength = str.Length;
                Int32 howManyLine = 1;
                // Cuts the text into chunks joined by CRLF, e.g. 80 characters give lines of 35,
                // 35 and 10 and howManyLine 3. The last chunk shortens requiredLength so Substring
                // stays in range. An empty string gives "" with one line, and null ends in the
                // catch.
                for (Int32 index = 0; index < txtLength; index += requiredLength)
                {
                    if (index + requiredLength > txtLength)
                        requiredLength = txtLength - index;
                    if (String.IsNullOrEmpty(result))
                        result += str.Substring(index, requiredLength);
                    else
                    {
                        result += "\r\n" + str.Substring(index, requiredLength);
                        howManyLine++;
                    }
                }

                layoutControlItem.TextAlignMode = TextAlignModeItem.CustomSize;
                layoutControlItem.TextToControlDistance = 2;
                // Each line gets 20 pixels of height within a fixed 480-wide item and a 250-wide
                // text area, e.g. 3 lines give 480 by 60.
                System.Drawing.Size size = new System.Drawing.Size(480, 20 * howManyLine);
                layoutControlItem.TextSize = new System.Drawing.Size(250, 20 * howManyLine);
                layoutControlItem.SizeConstraintsType = SizeConstraintsType.Custom;
                layoutControlItem.MaxSize = size;
                layoutControlItem.MinSize = size;


            }
            catch { result = str; }

            return result;
        }

        public static void LoadLookupFromQuery(ref DevExpress.XtraEditors.LookUpEdit lookupControl, String Sql, SqlConnection connection)
        {
            DataTable dataTable = new DataTable();
            SqlDataAdapter dataAdapter = new SqlDataAdapter(Sql, connection);
            try
            {
                // Fill opens the connection itself if it is closed and closes it again afterwards.
                dataAdapter.Fill(dataTable);
                // The first column is the value. The second, if present, is displayed; otherwise
                // the first is displayed too.
                lookupControl.Properties.ValueMember = dataTable.Columns[0].ColumnName;
                if (dataTable.Columns.Count > 1)
                    lookupControl.Properties.DisplayMember = dataTable.Columns[1].ColumnName;
                else
                    lookupControl.Properties.DisplayMember = dataTable.Columns[0].ColumnName;
                lookupControl.Properties.Columns.Clear();
                lookupControl.Properties.DataSource = dataTable;

                // Only the display column is shown, with an empty caption; BestFit then sizes the
                // columns to the data.
                LookUpColumnInfo displayMember = new LookUpColumnInfo();
                displayMember.FieldName = lookupControl.Properties.DisplayMember;
                displayMember.Caption = "";
                displayMember.Width = 0;
                lookupControl.Properties.Columns.Add(displayMember);
                lookupControl.Properties.BestFit();
                lookupControl.Properties.SearchMode = SearchMode.AutoComplete;
            }
            catch { }
        }
    }
}
