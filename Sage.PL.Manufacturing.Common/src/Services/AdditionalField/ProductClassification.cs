/*
 * Reads the classification values of one product, the hm.TW row HMID, as name and value pairs.
 * Active definitions from MF.vMFProductClassificationDef are turned into a column list for
 * SSCommon.ProductClassification. A dynamic query run through sp_executesql then reads those
 * columns for the product, joined through STElements on its code. Each column of each result row
 * becomes an AdditionalFieldData named after the definition's caption, or its classification name
 * when the caption is empty. The other overloads only supply the SqlConnection, and nothing here
 * catches errors.
 */
using DevExpress.Xpo;
using Sage.PL.Manufacturing.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Sage.PL.Manufacturing.Common.Services.AdditionalField;

namespace Sage.PL.Manufacturing.Common.Services.AdditionalField
{
    public static class ProductClassification
    {
        /// <summary>
        ///  Pobranie listy klasyfikacji artykułu dostępne dla systemu produkcyjnego
        /// </summary>
        public static List<IAdditionalField> GetClassifications(
            SqlConnection sqlCconnection,
            Int32 HMID)
        {
            List<IAdditionalField> result = new List<IAdditionalField>();

            DataTable classification = new DataTable("Classification");
            using (SqlDataAdapter da = new SqlDataAdapter("SELECT Id, ClassificationsId, Classifications, Caption, Active, Dictionary " +
                "FROM [MF].[vMFProductClassificationDef]" +
                "WHERE Active = 1 ", sqlCconnection))
            {
                // Fill the data table.
                da.Fill(classification);
            }
            String selectStatement = "";
            String columnSelectStatement = "";
            Int32 i = 0;
            Dictionary<String, Int32> header = new Dictionary<string, int>();
            foreach (DataRow row in classification.Rows)
            {
                String name = String.IsNullOrEmpty(row["Caption"] as String) ? (String)row["Classifications"] : (String)row["Caption"];
                // header.Add throws on a repeated name, e.g. two definitions with the same
                // caption, and the exception reaches the caller.
                header.Add(name, i++);
                // Dictionary definitions read the CDim_<name>_Val column, others read CDim_<name>.
                // For example, classification Size A with caption Width adds [CDim_Size#A_Val] as
                // [Width] to the select list and 'CDim_Size#A_Val' to the name filter.
                if ((Boolean)row["Dictionary"])
                {
                    // Spaces become '#' in the column identifier and in the column_name filter below.
                    selectStatement = selectStatement + QuoteIdentifier("CDim_" + row["Classifications"].ToString().Replace(' ', '#') + "_Val") + " as " + QuoteIdentifier(name) + ",";
                    columnSelectStatement = columnSelectStatement + QuoteLiteral("CDim_" + row["Classifications"].ToString().Replace(' ', '#') + "_Val") + ",";
                }
                else
                {
                    selectStatement = selectStatement + QuoteIdentifier("CDim_" + row["Classifications"].ToString().Replace(' ', '#')) + " as " + QuoteIdentifier(name) + ",";
                    columnSelectStatement = columnSelectStatement + QuoteLiteral("CDim_" + row["Classifications"].ToString().Replace(' ', '#')) + ",";
                }
            }
            // Drops the trailing commas; with no active definitions the select list becomes * and
            // no column filter is applied.
            if (selectStatement.Length > 0)
                selectStatement = selectStatement.Substring(0, selectStatement.Length - 1);
            if (columnSelectStatement.Length > 0)
                columnSelectStatement = columnSelectStatement.Substring(0, columnSelectStatement.Length - 1);
            if (selectStatement.Length == 0)
                selectStatement = "*";

            String columnFilter = (columnSelectStatement.Length == 0) ? "" : " and column_name IN (" + columnSelectStatement + ") ";

            // The outer SELECT assigns @sql for each information_schema row of
            // ProductClassification that passes the filter. If no listed column exists, @sql stays
            // NULL; with SQL Server's default NULL concatenation, nothing then runs and the result
            // is empty. Quotes in the select list are doubled because it sits inside a string
            // literal.
            String myStatement = "declare @sql nvarchar(max) " + Environment.NewLine
                + "SELECT @sql = 'SELECT " + selectStatement.Replace("'", "''") + " ' " + Environment.NewLine +
                "from information_schema.columns " + Environment.NewLine +
                "where table_name = 'ProductClassification' " + columnFilter + " " + Environment.NewLine +
                "set @sql = @sql + ' FROM SSCommon.ProductClassification LEFT OUTER JOIN " + Environment.NewLine +
                "SSCommon.STElements ON STElements.ElementId = ProductClassification.ElementId  RIGHT OUTER JOIN " + Environment.NewLine +
                "HM.TW ON SSCommon.STElements.Shortcut = HM.TW.kod INNER JOIN " + Environment.NewLine +
                "SSCommon.STElementKinds ON SSCommon.STElementKinds.ElementKindId = SSCommon.STElements.ElementKindId AND SSCommon.STElementKinds.Guid = ''E9BD9EFF-1D12-46A5-94AE-56A4805AF519'' " + Environment.NewLine +
                $"WHERE TW.id = {HMID}' " + Environment.NewLine +
                  "exec sp_executesql @sql";

            DataTable productClassification = new DataTable("ProductClassification");
            using (SqlDataAdapter da = new SqlDataAdapter(myStatement, sqlCconnection))
            {
                // Fill the data table.
                da.Fill(productClassification);
            }
            // Every column of every row is emitted, so a product matching several rows repeats the
            // field list.
            foreach (DataRow row in productClassification.Rows)
            {
                foreach (DataColumn col in productClassification.Columns)
                {
                    result.Add(new AdditionalFieldData() { Nazwa = col.ColumnName, Wartosc = row[col].ToString() });
                }
            }
            return result; 
        }

        public static List<IAdditionalField> GetClassifications(UnitOfWork unitOfWork, Int32 HMID)
        {
            // The cast throws when the unit of work's connection is not a SqlConnection.
            return ProductClassification.GetClassifications((SqlConnection)unitOfWork.Connection, HMID);
        }

        public static List<IAdditionalField> GetClassifications(String connectionString, Int32 HMID)
        {
            // The connection is passed closed, so each Fill opens and closes it.
            return ProductClassification.GetClassifications(new SqlConnection(connectionString), HMID);
        }

        private static String QuoteIdentifier(String name)
        {
            // Doubles each ], e.g. a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        private static String QuoteLiteral(String value)
        {
            // Doubles each quote, e.g. O'x becomes 'O''x'.
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
