/*
 * Reads purchase orders through an OLE DB connection with one joined query and flattens each
 * result row into a new row of the typed tblPO table in the caller's DataSetFilter. It returns "0"
 * on success, or logs the error and returns "MSError". One method reads a single order by number
 * and the other reads every open order; both share the same column layout and Field1–Field36
 * mapping. Each result row pairs one line item with its discount, tax, serial and other-charge
 * rows, so order header values repeat across rows and ysnNewPO marks the row where a new order
 * number begins. Rows are appended to whatever dsTransactions already holds.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;

namespace MS_ExportGen
{
  public static class PurchaseOrderExport
  {
    /// <summary>
    /// Appends one tblPO row per joined result row for the order numbered sPONumber. It returns "0"
    /// even when no order matches, and in that case adds nothing.
    /// </summary>
    public static string exportSinglePO(OleDbConnection dbConn, DataSetFilter dsTransactions, string sPONumber)
    {
      // Declared outside the try so the catch block can write the query text to the log.
      string sSQL = "";
      try
      {
        /* create a command on the connection */
        OleDbCommand dbCmd = new OleDbCommand();
        dbCmd.Connection = dbConn;
   
        string sDateFormat = "";
        // Starts empty, so the first row with a non-empty order number compares unequal and is
        // flagged as a new order.
        string sLastPONumber = "";
        string sSupplierID = ""; 
        string sSupplierName = "";
        string sComments = "";
        string sDate = "";
        bool newPO = true;

        /* set the date format */
        sDateFormat = DatabaseHelper.GetDateFormat();

        // The RIGHT OUTER JOIN keeps orders with no matching supplier, leaving SupplierName empty.
        // The INNER JOINs drop orders that have no line items or no matching warehouse. The LEFT
        // OUTER JOINs multiply rows; for example, 3 line items and 2 other-charge rows give 6
        // result rows, each repeating the header.
        sSQL = "SELECT tblPO.strPONumber, tblPO.strSupplierID, tblSuppliers.SupplierName, ";
        sSQL = sSQL + "tblPO.strWarehouseID, tblPO.dtmDate, tblPO.strOrderedBy, tblPO.strPaymentTerms, ";
        sSQL = sSQL + "tblPO.strFOB, tblPO.strShippedVia, tblPO.dtmNoticeDate, tblPO.strApprovedBy, tblPO.dtmApprovedDate, ";
        sSQL = sSQL + "tblPO.memComments, tblPO.strSupplierInvoiceNumber, tblPO.dtmSupplierInvoiceDate, tblPO.dtmDateReceived, tblPO.dblSubTotal, ";
        sSQL = sSQL + "tblPOLineItem.strItemNumber, tblPOLineItem.dblQuantityOrdered, ";
        sSQL = sSQL + "tblPOLineItem.strUnitofMeasure, tblPOLineItem.dblCost, tblPOLineItem.strSupplierPartNumber, tblPOLineItem.dblQuantityReceived, tblPOLineItem.strDescription, ";
        sSQL = sSQL + "tblPOLineItemDiscount.strDescription AS DiscDesc, tblPOLineItemDiscount.dblRate, ";
        sSQL = sSQL + "tblPOLineItemSerialized.strSerialNumber, tblPOLineItemSerialized.dblCost AS SerCost, ";
        sSQL = sSQL + "tblPOLineItemTaxDetail.strTaxName, tblPOLineItemTaxDetail.dblTaxRate, tblPOLineItemTaxDetail.dblTax, ";
        sSQL = sSQL + "tblPOOC.strDescription AS OCDesc, tblPOOC.dblAmount   AS OCAmt, tblPOOCTaxDetail.strTaxName AS OCTaxName, ";
        sSQL = sSQL + "tblPOOCTaxDetail.dblTaxRate AS OCTaxRate, tblPOOCTaxDetail.dblTax AS OCTax, tblWarehouses.WarehouseName ";
        sSQL = sSQL + "FROM tblSuppliers RIGHT OUTER JOIN tblPO ON tblSuppliers.SupplierID = tblPO.strSupplierID INNER JOIN ";
        sSQL = sSQL + "tblPOLineItem ON tblPO.strPONumber = tblPOLineItem.strPONumber INNER JOIN tblWarehouses ON tblPO.strWarehouseID = tblWarehouses.WarehouseID LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOOC ON tblPO.strPONumber = tblPOOC.strPONumber LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOLineItemDiscount ON tblPOLineItem.lngLineNumber = tblPOLineItemDiscount.lngLineNumber LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOLineItemTaxDetail ON tblPOLineItem.lngLineNumber = tblPOLineItemTaxDetail.lngLineNumber LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOLineItemSerialized ON tblPOLineItem.lngLineNumber = tblPOLineItemSerialized.lngLineNumber LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOOCTaxDetail ON tblPOOC.lngOCID = tblPOOCTaxDetail.lngOCID ";
        // OLE DB binds parameters by position, so the single "?" takes the one parameter added
        // below and its name is only a label.
        sSQL = sSQL + "WHERE ((tblPO.strPONumber)=?) ORDER BY tblPOLineItem.lngLineNumber ASC";
        dbCmd.CommandText = sSQL;
        // A null order number is sent as an empty string rather than DBNull.
        dbCmd.Parameters.AddWithValue("@strPONumber", sPONumber ?? "");



        OleDbDataReader dbReader = dbCmd.ExecuteReader();


        while (dbReader.Read())
        {
          // Compares against the previous row's order number. Because only one order is selected
          // here, only the first row gets true.
          if (sLastPONumber != dbReader["strPONumber"].ToString())
            newPO = true;
          else
            newPO = false;

          sLastPONumber = dbReader["strPONumber"].ToString();

          sSupplierID = dbReader["strSupplierID"].ToString();


          // SupplierName is DBNull when the supplier join found nothing, and DBNull.ToString()
          // yields an empty string.
          sSupplierName = dbReader["SupplierName"].ToString();

          DateTime dtValue = DateTime.MinValue;

          // A DBNull date converts to an empty string and is skipped here, so sDate keeps whatever
          // value an earlier row set.
          if (!String.IsNullOrEmpty(dbReader["dtmDate"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmDate"]);
            sDate = dtValue.ToString(sDateFormat);
          }

          // Line breaks become "|" so the comment stays on a single field, and the result is
          // passed to Program.Truncate with a limit of 300. When the column is empty, sComments
          // keeps its earlier value.
          if (!String.IsNullOrEmpty(dbReader["memComments"].ToString()))          
            sComments = Program.Truncate(dbReader["memComments"].ToString().Replace("\r\n", "|"), 300);


          // The new row takes the table's schema but is not part of the table until AddtblPORow is
          // called at the end of the loop.
          DataSetFilter.tblPORow row = dsTransactions.tblPO.NewtblPORow();

          row["Field1"] = sLastPONumber;
          row["Field2"] = sSupplierID;
          row["Field3"] = sSupplierName;
         
          // Field4 holds the warehouse name when Program.isUsingNetSuite is set, and otherwise the
          // warehouse ID.
          if (Program.isUsingNetSuite)
            row["Field4"] = dbReader["WarehouseName"].ToString();
          else
            row["Field4"] = dbReader["strWarehouseID"].ToString();


          row["Field5"] = sDate;
          row["Field6"] = dbReader["strOrderedBy"].ToString();
          row["Field7"] = dbReader["strPaymentTerms"].ToString();
          row["Field8"] = dbReader["strFOB"].ToString();
          row["Field9"] = dbReader["strShippedVia"].ToString();

          // Optional dates are formatted only when present. Otherwise Field10, Field12, Field15
          // and Field16 are left unassigned on the new row.
          if (!String.IsNullOrEmpty(dbReader["dtmNoticeDate"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmNoticeDate"]);
            row["Field10"] = dtValue.ToString(sDateFormat);
          }
          row["Field11"] = dbReader["strApprovedBy"].ToString();
          if (!String.IsNullOrEmpty(dbReader["dtmApprovedDate"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmApprovedDate"]);
            row["Field12"] = dtValue.ToString(sDateFormat);
          }
          row["Field13"] = sComments;


          row["Field14"] = dbReader["strSupplierInvoiceNumber"].ToString();
          if (!String.IsNullOrEmpty(dbReader["dtmSupplierInvoiceDate"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmSupplierInvoiceDate"]);
            row["Field15"] = dtValue.ToString(sDateFormat);
          }
          if (!String.IsNullOrEmpty(dbReader["dtmDateReceived"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmDateReceived"]);
            row["Field16"] = dtValue.ToString(sDateFormat);
          }

          // Numbers are written as text through ToString, which formats doubles using the current
          // thread culture. A DBNull value becomes an empty string.
          row["Field17"] = dbReader["dblSubTotal"].ToString();
          row["Field18"] = dbReader["strItemNumber"].ToString();
          row["Field19"] = dbReader["dblQuantityOrdered"].ToString();
          row["Field20"] = dbReader["strUnitofMeasure"].ToString();
          row["Field21"] = dbReader["dblCost"].ToString();
          row["Field22"] = dbReader["strSupplierPartNumber"].ToString();
          row["Field23"] = dbReader["dblQuantityReceived"].ToString();
          row["Field24"] = dbReader["strDescription"].ToString();
          // Fields 25–36 come from the LEFT OUTER JOINs and are empty strings on rows where that
          // join found no match.
          row["Field25"] = dbReader["DiscDesc"].ToString();
          row["Field26"] = dbReader["dblRate"].ToString();
          row["Field27"] = dbReader["strSerialNumber"].ToString();
          row["Field28"] = dbReader["SerCost"].ToString();
          row["Field29"] = dbReader["strTaxName"].ToString();
          row["Field30"] = dbReader["dblTaxRate"].ToString();
          row["Field31"] = dbReader["dblTax"].ToString();
          row["Field32"] = dbReader["OCDesc"].ToString();
          row["Field33"] = dbReader["OCAmt"].ToString();
          row["Field34"] = dbReader["OCTaxName"].ToString();
          row["Field35"] = dbReader["OCTaxRate"].ToString();
          row["Field36"] = dbReader["OCTax"].ToString();
          // Only the first row of the order is flagged as a new order.
          row["ysnNewPO"] = newPO;

          // Each result row is added as its own tblPO row, including rows that repeat the same
          // line item because of multiple joined detail rows.
          dsTransactions.tblPO.AddtblPORow(row);
        }
        dbReader.Close();
        // "0" signals success to the caller; an error makes the method return "MSError" instead.
        return "0";
      }
      catch (Exception ex)
      {
        // The catch covers query execution, Convert.ToDateTime failures and row insertion alike.
        // Each logs the message with the full SQL, and no rows are rolled back.
        Program.WriteToLog(String.Format("MS_ExportGen.exportSinglePO(): {0} {1}\r\n", ex.Message, sSQL));
        return "MSError";
      }
    }

    /// <summary>
    /// Exports every open order: status null, not yet exported and not yet received. Returns "0" or
    /// "MSError" like exportSinglePO, in the same column layout.
    /// </summary>
    public static string exportAllPOs(OleDbConnection dbConn, DataSetFilter dsTransactions)
    {
      // Holds the query text for the log entry in the catch block.
      string sSQL = "";
      try
      {
        /* create a command on the connection */
        OleDbCommand dbCmd = new OleDbCommand();
        dbCmd.Connection = dbConn;
   
        string sDateFormat = "";
        string sLastPONumber = "";
        string sSupplierID = ""; 
        string sSupplierName = "";
        string sComments = "";
        string sDate = "";
        // Set per row; true only when the order number differs from the previous row's.
        bool newPO = true;

        /* set the date format */
        sDateFormat = DatabaseHelper.GetDateFormat();

        sSQL = "SELECT tblPO.strPONumber, tblPO.strSupplierID, tblSuppliers.SupplierName, ";
        sSQL = sSQL + "tblPO.strWarehouseID, tblPO.dtmDate, tblPO.strOrderedBy, tblPO.strPaymentTerms, ";
        sSQL = sSQL + "tblPO.strFOB, tblPO.strShippedVia, tblPO.dtmNoticeDate, tblPO.strApprovedBy, tblPO.dtmApprovedDate, ";
        sSQL = sSQL + "tblPO.memComments, tblPO.strSupplierInvoiceNumber, tblPO.dtmSupplierInvoiceDate, tblPO.dtmDateReceived, tblPO.dblSubTotal, ";
        sSQL = sSQL + "tblPOLineItem.strItemNumber, tblPOLineItem.dblQuantityOrdered, ";
        sSQL = sSQL + "tblPOLineItem.strUnitofMeasure, tblPOLineItem.dblCost, tblPOLineItem.strSupplierPartNumber, tblPOLineItem.dblQuantityReceived, tblPOLineItem.strDescription, ";
        sSQL = sSQL + "tblPOLineItemDiscount.strDescription AS DiscDesc, tblPOLineItemDiscount.dblRate, ";
        sSQL = sSQL + "tblPOLineItemSerialized.strSerialNumber, tblPOLineItemSerialized.dblCost AS SerCost, ";
        sSQL = sSQL + "tblPOLineItemTaxDetail.strTaxName, tblPOLineItemTaxDetail.dblTaxRate, tblPOLineItemTaxDetail.dblTax, ";
        sSQL = sSQL + "tblPOOC.strDescription AS OCDesc, tblPOOC.dblAmount   AS OCAmt, tblPOOCTaxDetail.strTaxName AS OCTaxName, ";
        sSQL = sSQL + "tblPOOCTaxDetail.dblTaxRate AS OCTaxRate, tblPOOCTaxDetail.dblTax AS OCTax, tblWarehouses.WarehouseName ";
        sSQL = sSQL + "FROM tblSuppliers RIGHT OUTER JOIN tblPO ON tblSuppliers.SupplierID = tblPO.strSupplierID INNER JOIN ";
        sSQL = sSQL + "tblPOLineItem ON tblPO.strPONumber = tblPOLineItem.strPONumber INNER JOIN tblWarehouses ON tblPO.strWarehouseID = tblWarehouses.WarehouseID LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOOC ON tblPO.strPONumber = tblPOOC.strPONumber LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOLineItemDiscount ON tblPOLineItem.lngLineNumber = tblPOLineItemDiscount.lngLineNumber LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOLineItemTaxDetail ON tblPOLineItem.lngLineNumber = tblPOLineItemTaxDetail.lngLineNumber LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOLineItemSerialized ON tblPOLineItem.lngLineNumber = tblPOLineItemSerialized.lngLineNumber LEFT OUTER JOIN ";
        sSQL = sSQL + "tblPOOCTaxDetail ON tblPOOC.lngOCID = tblPOOCTaxDetail.lngOCID ";
        // Selects orders whose strStatus is null and whose ysnExported and ysnReceived are both 0.
        // Sorting by order number first keeps each order's rows contiguous, which the newPO
        // comparison needs: orders A, A, B give true, false, true.
        sSQL = sSQL + "WHERE (((tblPO.strStatus) Is Null) AND ((tblPO.ysnExported)=0)  AND ((tblPO.ysnReceived)=0)) ORDER BY tblPO.strPONumber ASC, tblPOLineItem.lngLineNumber ASC";
        dbCmd.CommandText = sSQL;


        // No parameters are bound because the filter above is fixed.
        OleDbDataReader dbReader = dbCmd.ExecuteReader();


        while (dbReader.Read())
        {
          // Cleared on every row so an order without comments or date does not inherit the
          // previous order's.
          sComments = "";
          sDate = "";
          // Compared before sLastPONumber is overwritten, so the check always uses the previous
          // row's number.
          if (sLastPONumber != dbReader["strPONumber"].ToString())
            newPO = true;
          else
            newPO = false;

          sLastPONumber = dbReader["strPONumber"].ToString();

          sSupplierID = dbReader["strSupplierID"].ToString();


          // Empty when the RIGHT OUTER JOIN found no supplier for the order.
          sSupplierName = dbReader["SupplierName"].ToString();

          DateTime dtValue = DateTime.MinValue;

          // A null order date leaves sDate empty for this row, because the loop cleared it above.
          if (!String.IsNullOrEmpty(dbReader["dtmDate"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmDate"]);
            sDate = dtValue.ToString(sDateFormat);
          }

          // Same handling as in exportSinglePO: CRLF becomes "|" and Program.Truncate is called
          // with 300.
          if (!String.IsNullOrEmpty(dbReader["memComments"].ToString()))          
            sComments = Program.Truncate(dbReader["memComments"].ToString().Replace("\r\n", "|"), 300);


          DataSetFilter.tblPORow row = dsTransactions.tblPO.NewtblPORow();

          row["Field1"] = sLastPONumber;
          row["Field2"] = sSupplierID;
          row["Field3"] = sSupplierName;
         
          // Field4 selection follows the same Program.isUsingNetSuite switch as in exportSinglePO.
          if (Program.isUsingNetSuite)
            row["Field4"] = dbReader["WarehouseName"].ToString();
          else
            row["Field4"] = dbReader["strWarehouseID"].ToString();

          row["Field5"] = sDate;
          row["Field6"] = dbReader["strOrderedBy"].ToString();
          row["Field7"] = dbReader["strPaymentTerms"].ToString();
          row["Field8"] = dbReader["strFOB"].ToString();
          row["Field9"] = dbReader["strShippedVia"].ToString();

          // As before, a missing optional date leaves its field unassigned instead of writing an
          // empty string.
          if (!String.IsNullOrEmpty(dbReader["dtmNoticeDate"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmNoticeDate"]);
            row["Field10"] = dtValue.ToString(sDateFormat);
          }
          row["Field11"] = dbReader["strApprovedBy"].ToString();
          if (!String.IsNullOrEmpty(dbReader["dtmApprovedDate"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmApprovedDate"]);
            row["Field12"] = dtValue.ToString(sDateFormat);
          }
          row["Field13"] = sComments;


          row["Field14"] = dbReader["strSupplierInvoiceNumber"].ToString();
          if (!String.IsNullOrEmpty(dbReader["dtmSupplierInvoiceDate"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmSupplierInvoiceDate"]);
            row["Field15"] = dtValue.ToString(sDateFormat);
          }
          if (!String.IsNullOrEmpty(dbReader["dtmDateReceived"].ToString()))
          {
            dtValue = Convert.ToDateTime(dbReader["dtmDateReceived"]);
            row["Field16"] = dtValue.ToString(sDateFormat);
          }
          // Header totals such as dblSubTotal repeat on every row of the same order.
          row["Field17"] = dbReader["dblSubTotal"].ToString();
          row["Field18"] = dbReader["strItemNumber"].ToString();
          row["Field19"] = dbReader["dblQuantityOrdered"].ToString();
          row["Field20"] = dbReader["strUnitofMeasure"].ToString();
          row["Field21"] = dbReader["dblCost"].ToString();
          row["Field22"] = dbReader["strSupplierPartNumber"].ToString();
          row["Field23"] = dbReader["dblQuantityReceived"].ToString();
          row["Field24"] = dbReader["strDescription"].ToString();
          row["Field25"] = dbReader["DiscDesc"].ToString();
          row["Field26"] = dbReader["dblRate"].ToString();
          row["Field27"] = dbReader["strSerialNumber"].ToString();
          row["Field28"] = dbReader["SerCost"].ToString();
          row["Field29"] = dbReader["strTaxName"].ToString();
          row["Field30"] = dbReader["dblTaxRate"].ToString();
          row["Field31"] = dbReader["dblTax"].ToString();
          row["Field32"] = dbReader["OCDesc"].ToString();
          row["Field33"] = dbReader["OCAmt"].ToString();
          row["Field34"] = dbReader["OCTaxName"].ToString();
          row["Field35"] = dbReader["OCTaxRate"].ToString();
          row["Field36"] = dbReader["OCTax"].ToString();
          // Consumers can use this flag to tell where each order starts in the flattened table.
          row["ysnNewPO"] = newPO;

          // Rows accumulate in dsTransactions across all selected orders, in query order.
          dsTransactions.tblPO.AddtblPORow(row);
        }
        dbReader.Close();
        // Returned whether or not any open orders were found.
        return "0";
      }
      catch (Exception ex)
      {
        // The log entry names this method and includes the message and the SQL text. The caller
        // only sees "MSError".
        Program.WriteToLog(String.Format("MS_ExportGen.exportAllPOs(): {0} {1}\r\n", ex.Message, sSQL));
        return "MSError";
      }
    }
  }
}
