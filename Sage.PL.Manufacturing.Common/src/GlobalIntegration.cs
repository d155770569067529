/*
 * Static helpers that read and update production, reservation and document rows in the HM and mf
 * schemas, using SQL text built by string formatting. The SqlConnection each method receives only
 * supplies settings. SqlConnectionToConnectionString extracts its connection string by reflection,
 * and each method then opens and disposes a new connection of its own, so the work is not part of
 * a SqlTransaction begun on the caller's connection. Every data method catches all exceptions and
 * reports failure with a sentinel instead, which differs by method: false, null, -1, or a list
 * holding whatever rows were read before the error.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Sage.PL.Manufacturing.Integration.Model.Reservation;
using Sage.PL.Manufacturing.Integration.Services;

namespace Sage.PL.Manufacturing.Common
{
    public static class GlobalIntegration
    {
        /// <summary>
        /// Created when the class is first used and shared by all callers; the field is public and
        /// writable, so assigning it replaces the instance for everyone.
        /// </summary>
        public static IntegrationService IntegrationService = new IntegrationService();

        /// <summary>
        /// Sets wystawil and createdBy to idUser on row iddk of [HM].[table], then reads the row
        /// back. Returns true only when wystawil now equals idUser; a missing row or any error
        /// gives false.
        /// </summary>
        public static bool ChangeUserOnDocument(SqlConnection sqlConnection, int iddk, int idUser, string table)
        {
            try
            {
                // Doubles each closing bracket so the name stays within one bracketed identifier,
                // e.g. a]b is written as [HM].[a]]b].
                string safeTable = table.Replace("]", "]]");
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    string sql = $@"IF EXISTS (SELECT * FROM [HM].[{safeTable}] WHERE [id] = {iddk} ) BEGIN
                    UPDATE [HM].[{safeTable}] SET [wystawil] = {idUser}, [createdBy] = {idUser} WHERE [id] = {iddk} END";

                    if (!String.IsNullOrEmpty(sql))
                    {
                        SqlCommand sqlCommand = new SqlCommand(sql, conn);
                        sqlCommand.ExecuteNonQuery();
                        sql = "";
                        // The same command is reused for the check; ExecuteScalar returns null
                        // when no row matches, which covers a row that does not exist.
                        sqlCommand.CommandText = $@"(SELECT [id] FROM [HM].[{safeTable}] WHERE [id] = {iddk} AND [wystawil] = {idUser})";
                        if (sqlCommand.ExecuteScalar() != null)
                            return true;
                    }
                }
            }
            catch { }
            // Reached on errors and when the read-back finds no matching row.
            return false;
        }

        /// <summary>
        /// Returns one entry per hm.pw row whose iddkmg is idMg, holding iddw and the absolute
        /// quantity, e.g. ilosc -5 becomes 5. An empty list means no rows. Null means an error,
        /// including a NULL iddw, which makes GetInt32 throw.
        /// </summary>
        public static List<ReservationDelivery> GetDelivery(SqlConnection sqlConnection, int idMg)
        {
            try
            {
                List<ReservationDelivery> result = new List<ReservationDelivery>();
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    string sql = string.Format(@"select iddw as IdDw, abs(ilosc) as Qty from hm.pw where iddkmg ={0}", idMg);
                    using (SqlCommand sqlCommand = new SqlCommand(sql, conn))
                    {
                        using (var rd = sqlCommand.ExecuteReader())
                        {
                            while (rd.Read())
                            {
                                int idDw = rd.GetInt32(0);
                                double res = rd.GetDouble(1);
                                ReservationDelivery reservation = new ReservationDelivery();
                                reservation.IdDW = idDw;
                                reservation.Qty = res;

                                result.Add(reservation);
                            }
                        }
                    }
                // The return sits inside the using, so the connection is disposed as the list is
                // returned.
                return result;
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns one entry per hm.pw row of type 26 whose idmg is idRz and whose iddw exists in
        /// hm.DW, holding iddw and the signed ilosc, unlike the abs in GetDelivery. Null means an
        /// error.
        /// </summary>
        public static List<ReservationDelivery> GetDeliveryReservation(SqlConnection sqlConnection, int idRz)
        {
            try
            {
                List<ReservationDelivery> result = new List<ReservationDelivery>();
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    // @tblPWR holds the pw rows of type 26 for @rez. @tblZZ2 and @tblZZ1 sum the
                    // zz links of type 96 in which those rows are id1 or id2. Each temp table has
                    // its join column as primary key, so the final left joins match at most one
                    // row and never repeat a pw row.
                    string sql = string.Format(string.Format(
                                                  @"declare @rez int= {0} 
                                                  declare @tblPWR TABLE
                                                    (id int primary key not NULL)
                                                  
                                                  insert @tblPWR
                                                  select PW.id from HM.PW with (NOLOCK, index (IDX_PW_IDMG_TYP_IDDW)) where PW.typ = 26 and PW.idmg = @rez
                                                  
                                                  declare @tblZZ2 TABLE
                                                    (id1 int primary key, id2 int, ilosc float)
                                                  
                                                  insert @tblZZ2
                                                  select ZZ.id1, min(ZZ.id2) as id2, sum(ZZ.ilosc) as ilosc
                                                  from hm.ZZ with (NOLOCK, index(IDX_ZZ_TYP_ID2)) where ZZ.typ = 96 and ZZ.baza1 = 36 and ZZ.id1 in (select id from @tblPWR)
                                                  group by ZZ.id1
                                                  
                                                  declare @tblZZ1 TABLE
                                                    (id1 int, id2 int primary key, ilosc float)
                                                  
                                                  insert @tblZZ1
                                                  select min(ZZ.id1) as id1, ZZ.id2, sum(ZZ.ilosc) + sum(PW.ilosc) as ilosc
                                                  from hm.ZZ WITH (NOLOCK, INDEX(IDX_ZZ_TYP_ID2)) join hm.PW on ZZ.id1 = PW.id where PW.typ = 26 and ZZ.typ = 96 and ZZ.baza2 = 36 and ZZ.id2 in (select id from @tblPWR)
                                                  group by ZZ.id2
                                                  
                                                  
                                                  select PW.iddw, PW.idtw, PW.ilosc, DW.kod
                                                  from hm.PW WITH (NOLOCK) join @tblPWR as PWR on PW.id = PWR.id
                                                  join hm.DW on DW.id = PW.iddw
                                                  left join @tblZZ2 as ZZ2 on ZZ2.id1 = PW.id
                                                  left join @tblZZ1 as ZZ1 on ZZ1.id2 = PW.id", idRz));
                    using (SqlCommand sqlCommand = new SqlCommand(sql, conn))
                    {
                        using (var rd = sqlCommand.ExecuteReader())
                        {
                            while (rd.Read())
                            {
                                int idDw = rd.GetInt32(0);
                                // Column 2 is ilosc; idtw and kod in columns 1 and 3 are not read.
                                double res = rd.GetDouble(2);
                                ReservationDelivery reservation = new ReservationDelivery();
                                reservation.IdDW = idDw;
                                reservation.Qty = res;

                                result.Add(reservation);
                            }
                        }
                    }
                    return result;
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// The first argument filters SalesOrderLineID and the second ProductionOrderID; isnull
        /// makes an empty set sum to 0. Errors return null.
        /// </summary>
        public static decimal? GetQtyReservationFromProduction(SqlConnection sqlConnection, int idZP, int orderId)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    string sql = string.Format(@"select isnull(sum(QtyReservation),0) from mf.ProductionHistorySalesOrderReservation where SalesOrderLineID={0} and ProductionOrderID={1}", idZP,orderId);
                    if (!string.IsNullOrEmpty(sql))
                    {
                        // isnull makes the scalar non-null; it is turned into text and parsed back
                        // in the current culture, and text that does not parse gives null.
                        var value = new SqlCommand(sql, conn).ExecuteScalar().ToString();
                        decimal res;
                        if (decimal.TryParse(value, out res))
                        {
                            return res;
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the id of an hm.RZ row with bazadokrz 45, bazapozrz 30 and idpozrz idZp, or -1
        /// when none exists or on error. With several matches, top 1 without an order by returns
        /// any one of them.
        /// </summary>
        public static int GetIdRZ(SqlConnection sqlConnection, int idZp)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    string sql = string.Format(@"select top 1 id from hm.RZ where bazadokrz=45 and bazapozrz = 30 and idpozrz={0}",idZp);
                    if (!string.IsNullOrEmpty(sql))
                    {
                        // The null-conditional turns a missing row into a null string, which
                        // TryParse rejects, so the result is -1.
                        var value = new SqlCommand(sql, conn).ExecuteScalar()?.ToString();
                        int res;
                        if (int.TryParse(value, out res))
                        {
                            return res;
                        }
                    }
                }
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// Returns the super column of hm.ZP row idZp. Gives -1 on error, for a missing row, or for
        /// a NULL super, whose DBNull value prints as an empty string that fails to parse.
        /// </summary>
        public static int GetIdZO(SqlConnection sqlConnection, int idZp)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    string sql = string.Format(@"select top 1 super from hm.ZP where id={0}", idZp);
                    if (!string.IsNullOrEmpty(sql))
                    {
                        var value = new SqlCommand(sql, conn).ExecuteScalar()?.ToString();
                        int res;
                        if (int.TryParse(value, out res))
                        {
                            return res;
                        }
                    }
                }
            }
            catch { }
            return -1;

        }
        /// <summary>
        /// Same lookup pattern for the khid column of hm.ZO row idZo, with -1 for a missing row, a
        /// NULL value or an error.
        /// </summary>
        public static int GetIdKHFromZO(SqlConnection sqlConnection, int idZo)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    string sql = string.Format(@"select top 1 khid from hm.ZO where id={0}", idZo);
                    if (!string.IsNullOrEmpty(sql))
                    {
                        var value = new SqlCommand(sql, conn).ExecuteScalar()?.ToString();
                        int res;
                        if (int.TryParse(value, out res))
                        {
                            return res;
                        }
                    }
                }
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// The quantity is written as a quoted string with ',' changed to '.', so it parses
        /// regardless of the current culture's decimal separator. Returns false when the insert
        /// fails.
        /// </summary>
        public static bool InsertInfoAboutResrvation(SqlConnection sqlConnection, int orderId, int zpId, decimal qty, int mzId)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    // OptimisticLockField starts at 0, and true is returned once the command runs,
                    // without checking the affected row count.
                    string sql = string.Format(@"insert into mf.ProductionHistorySalesOrderReservation(ProductionOrderID,SalesOrderLineID,QtyReservation,InventoryDocumentId,OptimisticLockField)
                                                  values({0},{1},'{2}',{3},0)", orderId, zpId, qty.ToString().Replace(',','.'), mzId);
                    new SqlCommand(sql, conn).ExecuteNonQuery();
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The left joins can return nulls, which are read as 0.
        /// </summary>
        public static List<ResrvationInfoFromProduction> GetInfoAboutResrvationFromProduction(SqlConnection sqlConnection,int idMz)
        {
            // Created before the try, so an error returns the rows read so far instead of null.
            List<ResrvationInfoFromProduction> reservations = new List<ResrvationInfoFromProduction>();
            try
            {
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    // The join to hm.pw on iddkmg can match several rows, so one history row may
                    // be returned several times with different IdDw values.
                    string sql = string.Format(@"select rz.id as idrz,pw.iddw,oh.SalesOrderLineID,oh.QtyReservation,oh.InventoryDocumentId from mf.ProductionHistorySalesOrderReservation oh
                                                  left join hm.mz on mz.id=oh.InventoryDocumentId
                                                  left join hm.pw on pw.iddkmg=mz.super
                                                  left join hm.rz on rz.bazadokrz=45 and rz.bazapozrz = 30 and rz.idpozrz=oh.SalesOrderLineID
                                                  where InventoryDocumentId={0}",idMz);
                    using (SqlCommand sqlCommand = new SqlCommand(sql, conn))
                    {
                        using (var rd = sqlCommand.ExecuteReader())
                        {
                            while (rd.Read())
                            {
                                ResrvationInfoFromProduction resrvationInfo = new ResrvationInfoFromProduction();
                                resrvationInfo.IdRz = rd.IsDBNull(0) ? 0 : rd.GetInt32(0);
                                resrvationInfo.IdDw = rd.IsDBNull(1) ? 0 : rd.GetInt32(1);
                                // These columns come from the history table and are read without a
                                // null check; a NULL there throws and ends the list at that row.
                                resrvationInfo.IdZp = rd.GetInt32(2);
                                // QtyReservation is read as decimal and narrowed to double.
                                resrvationInfo.Qty = (double)rd.GetDecimal(3);
                                resrvationInfo.IdMz = rd.GetInt32(4);
                                reservations.Add(resrvationInfo);
                            }
                        }
                    }
                }
            }
            catch { }
            // Always a list, never null, unlike GetDelivery.
            return reservations;
        }

        /// <summary>
        /// Returns the hm.RZ rows with bazadokrz 45 and bazapozrz 30 whose idpozrz is a sales order
        /// line recorded in the history table for document idMz. iloscrz is read as double and
        /// converted to decimal. An error returns the rows read so far.
        /// </summary>
        public static List<ReservationSalesOrder> GetIdsRzResrvationFromProduction(SqlConnection sqlConnection, int idMz)
        {
            List<ReservationSalesOrder> reservations = new List<ReservationSalesOrder>();
            try
            {
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    string sql = string.Format(@"select id,idpozrz,iloscrz from hm.RZ where bazadokrz=45 and bazapozrz = 30 and idpozrz in (select SalesOrderLineID  from mf.ProductionHistorySalesOrderReservation where InventoryDocumentId={0})",idMz);
                    using (SqlCommand sqlCommand = new SqlCommand(sql, conn))
                    {
                        using (var rd = sqlCommand.ExecuteReader())
                        {
                            while (rd.Read())
                            {
                                ReservationSalesOrder reservationSalesOrder = new ReservationSalesOrder();
                                reservationSalesOrder.Id = rd.GetInt32(0);
                                reservationSalesOrder.IdZP= rd.GetInt32(1);
                                reservationSalesOrder.Qty = (decimal)rd.GetDouble(2);
                                reservations.Add(reservationSalesOrder);
                            }
                        }
                    }
                }
            }
            catch { }
            return reservations;
        }

        /// <summary>
        /// Overwrites QtyReservation on every history row for this inventory document, whatever the
        /// sales order line. The default qty of 0 clears them. Returns false when the update fails.
        /// </summary>
        public static bool UpdateHistoryAboutReservation(SqlConnection sqlConnection,int mzId, decimal qty = 0m)
        {
             try
             {
                 using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                 {
                    conn.Open();
                    // qty is written with '.' as separator, so 1,5 in a comma culture is stored as
                    // '1.5'.
                    string sql = string.Format(@"update mf.ProductionHistorySalesOrderReservation
                                                  set QtyReservation='{0}'
                                                  where InventoryDocumentId={1}",qty.ToString().Replace(',','.'),mzId);
                    // The affected row count is not checked, so true is also returned when no row
                    // has this InventoryDocumentId.
                    new SqlCommand(sql, conn).ExecuteNonQuery();
                    return true;
                 }
             }
            catch { }
            return false;
        }

        /// <summary>
        /// Limits the update to one sales order line within the document. Returns false when the
        /// update fails.
        /// </summary>
        public static bool UpdateHistoryAboutReservationWithIdRz(SqlConnection sqlConnection, int mzId, int zpId, decimal qty = 0m)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(SqlConnectionToConnectionString(sqlConnection)))
                {
                    conn.Open();
                    string sql = string.Format(@"update mf.ProductionHistorySalesOrderReservation
                                                  set QtyReservation='{0}'
                                                  where InventoryDocumentId={1} and SalesOrderLineID={2} ", qty.ToString().Replace(',', '.'), mzId, zpId);
                    // Likewise true even when no row matches both ids.
                    new SqlCommand(sql, conn).ExecuteNonQuery();
                    return true;
                }
            }
            catch { }
            return false;
        }

        //Połączenie dostarczone z połączenia, UsersConnectionString
        public static string SqlConnectionToConnectionString(SqlConnection conn)
        {
            // Reads the non-public ConnectionOptions property by reflection and invokes its
            // UsersConnectionString method with false. These are internal SqlClient members. If
            // either is missing, the lookup yields null and the call throws. There is no catch
            // here, so the exception reaches the calling method, whose catch turns it into its
            // failure value.
            object options = conn.GetType().GetProperty("ConnectionOptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(conn, null);
            return options.GetType().GetMethod("UsersConnectionString").Invoke(options, new Object[] { false }) as string;
        }
    }
}
