/*
 * Wraps OleDb access to a SQL Server database. It builds one shared connection string from two XML
 * configuration files, runs text commands on a caller-supplied OleDbCommand, and turns raw values
 * into quoted SQL literals. getUserConnectionString must run before getSESECValue, getDataField2
 * or getTechNames, because those open their own connections from the static ConnectionString.
 * Methods that take an OleDbCommand reuse its connection, so every reader they open is closed
 * before the next statement runs on that command. The FieldList methods fill static column lists
 * that callers splice into SELECT statements, and every failure is rethrown as a plain Exception
 * whose message starts with the method's name.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Xml;
using Melmeza.MiracleService.Encrypt;

namespace MS_ExportGen
{
    /// <summary>
    /// Has no instance state: everything shared lives in static properties, so a value set by one
    /// caller is seen by every later caller in the process.
    /// </summary>
    public static class DatabaseHelper
    {
        /// <summary>
        /// Each column list stays null until its matching get..._FieldList method runs. Each ends
        /// in a space with no trailing comma, so it can sit directly between "SELECT " and " FROM"
        /// in a query.
        /// </summary>
        public static string tblInvoice_FieldList { get; set; }
        public static string tblSE_FieldList { get; set; }
        public static string tblSEC_FieldList { get; set; }
        public static string tblTask_FieldList { get; set; }
        public static string tblServiceRequest_FieldList { get; set; }
        public static string tblServiceTaskTech_FieldList { get; set; }
        public static string tblServiceTaskTechTime_FieldList { get; set; }
        public static string tblProvider_FieldList { get; set; }
        public static string tblPO_FieldList { get; set; }
        public static string tblSuppliers_FieldList { get; set; }
        public static string tblMCMN_FieldList { get; set; }
        /// <summary>
        /// Set only by getUserConnectionString. getSESECValue, getDataField2 and getTechNames all
        /// build their connections from this value.
        /// </summary>
        public static string ConnectionString { get; set; }

        /// <summary>
        /// Reads the database name and server from msclient.xml and the login from ms.xml, then
        /// stores the combined OleDb string in ConnectionString. Failures while loading or indexing
        /// msclient.xml are not caught and reach the caller as the original exception.
        /// </summary>
        public static void getUserConnectionString(string sInstallPath)
        {
            string xmlpath = "";
            string sDSN = "";
            string sDBName = "";
            string sLogin = "";
            // When Program.isRunningAWS returns true for this fixed folder, msclient.xml is read
            // from that folder instead of sInstallPath.
            string awsInsPath = @"C:\Users\PhotonUser\My Files\Home Folder";
            string sInsPath = sInstallPath;

            if (Program.isRunningAWS(awsInsPath))
                sInsPath = awsInsPath;

            XmlDocument XmlDoc = new System.Xml.XmlDocument();
            XmlDoc.Load(string.Format(@"{0}\msclient.xml", sInsPath));
            XmlNodeList list = XmlDoc.GetElementsByTagName("config");
            // The children of the first config element are read by position, not by name: 0 is the
            // database name, 1 is the server, and 2 is a file path. If the XML has fewer than
            // three children, or they are in another order, the wrong values are used or an
            // exception is thrown.
            sDBName = list[0].ChildNodes.Item(0).InnerText.Trim();
            sDSN = list[0].ChildNodes.Item(1).InnerText.Trim();
            xmlpath = list[0].ChildNodes.Item(2).InnerText.Trim();
            // Only the directory of the third value is used, and ms.xml is looked up beside it.
            // For example, a value of C:\X\y.dat makes this read C:\X\ms.xml.
            sLogin = getLoginCredentials(string.Format(@"{0}\ms.xml", System.IO.Path.GetDirectoryName(xmlpath)));

            // The login part from getLoginCredentials ("UID=..;PWD=..") is appended last. With
            // Persist Security Info=True, those credentials stay readable from the connection
            // string after the connection opens.
            ConnectionString = string.Format("Provider=SQLOLEDB;DRIVER=SQL Server;SERVER={0};Persist Security Info=True;DATABASE={1};{2}", sDSN, sDBName, sLogin);

        }

        /// <summary>
        /// Returns "UID=login;PWD=password" for the connection string. The login is the first child
        /// of the first connectionString element, and the password is the second child passed
        /// through MS_Encrypt.Decrypt.
        /// </summary>
        public static string getLoginCredentials(string xmlpath)
        {
            try
            {
                string sLogin = "";
                string sPW = "";
                string sEncConfigPW = "";

                XmlDocument doc = new XmlDocument();
                doc.Load(xmlpath);

                XmlNodeList list = doc.GetElementsByTagName("connectionString");

                sLogin = list[0].ChildNodes.Item(0).InnerText.Trim();

                sEncConfigPW = list[0].ChildNodes.Item(1).InnerText.Trim();
                // The stored password text is passed to MS_Encrypt.Decrypt, and the result goes
                // into PWD unchanged.
                sPW = MS_Encrypt.Decrypt(sEncConfigPW, true);

                return string.Format("UID={0};PWD={1}", sLogin, sPW);
            }
            catch (Exception)
            {
                // Any failure here (missing file, missing element, failed decryption) yields empty
                // credentials instead of an exception. The connection string still gets built, and
                // the problem only shows when a connection is opened.
                return "UID=;PWD=";
            }
        }

        /// <summary>
        /// Runs an INSERT and returns the identity value it generated, as a string. Because the
        /// same command is reused, the follow-up query runs on the same connection and session as
        /// the insert.
        /// </summary>
        public static string InsertRecord(OleDbCommand cmd, string sqlText)
        {
            string sIdentity = "";
            try
            {

                cmd.CommandText = sqlText;
                cmd.ExecuteNonQuery();
                // @@IDENTITY is read on the insert's own session. If the insert produced no
                // identity value, the scalar is NULL and Convert.ToString turns it into "".
                cmd.CommandText = "SELECT @@IDENTITY";
                sIdentity = Convert.ToString(cmd.ExecuteScalar());

                return sIdentity;
            }
            catch (Exception Err)
            {
                // Only the message is carried over. Callers receive a plain Exception prefixed
                // with the method name, not the original exception type.
                throw new Exception("db.InsertRecord(): " + Err.Message);
            }
        }

        /// <summary>
        /// Runs any non-query statement (UPDATE, DELETE or INSERT) on the caller's command and
        /// discards the affected-row count.
        /// </summary>
        public static void UpdateRecord(OleDbCommand cmd, string sqlText)
        {
            try
            {
                cmd.CommandText = sqlText;
                cmd.ExecuteNonQuery();
            }
            catch (Exception Err)
            {
                throw new Exception("db.UpdateRecord(): " + Err.Message);
            }
        }

        /// <summary>
        /// Hands back an open reader that the caller owns. The caller must close it before running
        /// anything else on the same command or connection, which is why every method here closes
        /// its reader before issuing another statement.
        /// </summary>
        public static OleDbDataReader getDataReader(OleDbCommand cmd, string sqlText)
        {
            try
            {
                cmd.CommandText = sqlText;
                return cmd.ExecuteReader();
            }
            catch (Exception Err)
            {
                throw new Exception("db.getDataReader(): " + Err.Message);
            }
        }

        /// <summary>
        /// Inserts a single-column row into sTable when no row already has sFieldName equal to
        /// sValue. sTable and sFieldName are placed into the SQL verbatim.
        /// </summary>
        public static void checkRecordExists(OleDbCommand cmd, string sTable, string sFieldName, string sValue)
        {
            string sqlText = "";
            try
            {
                // parseChars turns the value into a quoted literal, or into a bare null when it is
                // empty. For example, abc becomes 'abc', and that text is used in both the SELECT
                // and the INSERT.
                sValue = parseChars(sValue);
                sqlText = string.Format("Select {0} from {1} where {0} = {2}", sFieldName, sTable, sValue);
                OleDbDataReader reader = getDataReader(cmd, sqlText);
                // Read moves to the first row, and HasRows then tells whether the lookup found
                // anything.
                reader.Read();
                if (!reader.HasRows)
                {
                    // The reader is closed before ExecuteNonQuery, because the connection cannot
                    // run another command while a reader is still open on it.
                    reader.Close();
                    cmd.CommandText = string.Format("Insert into {0}({1}) Values({2})", sTable, sFieldName, sValue.ToString());
                    cmd.ExecuteNonQuery();
                }
                reader.Close();
            }
            catch (Exception Err)
            {
                // Unlike the other wrappers, this message also includes the SQL text that was
                // being built or run.
                throw new Exception(string.Format("db.checkRecordExists(): {0}", Err.Message + "\r\n SQL = " + sqlText));
            }
        }

        /// <summary>
        /// Makes a new customer ID of the form billToId-N, where N is one more than the number of
        /// existing IDs that start with billToId followed by a dash.
        /// </summary>
        public static string createCustomerID(OleDbCommand cmd, string sBillToID)
        {
            try
            {
                int iNoDash = 1;

                // Left(CustomerID, length + 1) compares the bill-to ID plus its dash. Single
                // quotes in the ID are doubled so the literal stays intact.
                OleDbDataReader reader = getDataReader(cmd, "SELECT tblCustomers.CustomerID FROM tblCustomers WHERE ((Left([CustomerID]," + (sBillToID.Length + 1).ToString() + ")='" + sBillToID.Replace("'", "''") + "-'))");
                while (reader.Read())
                {
                    iNoDash += 1;
                }
                reader.Close();

                // Example: for "ABC" with existing rows "ABC-1" and "ABC-2", the loop counts two
                // rows, so iNoDash becomes 3 and the result is "ABC-3". With no matching rows the
                // result is "ABC-1".
                return sBillToID + "-" + iNoDash.ToString();
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.createCustomerID(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Returns the lngMCMNID of the tblMCMN row with this model class and number. If no such
        /// row exists, it first creates one and, for metered models, its meter rows, then returns
        /// the new identity.
        /// </summary>
        public static string checkMCMNExists(OleDbCommand cmd, string sMCValue, string sMNValue, bool yMetered, int iNumberOfMeters, string serialNumber)
        {
            try
            {
                string sqlText = "";
                string sID = "";
                bool newMeters = true;

                // Both values come back quoted (for example 'Copier') or as a bare null. The later
                // checks against "'Copier'" and "'Printer'" depend on those quotes.
                sMCValue = checkNullsChars(sMCValue);
                sMNValue = checkNullsChars(sMNValue);

                sqlText = string.Format("Select lngMCMNID from tblMCMN where strModelClass = {0} And strModelNumber = {1}", sMCValue, sMNValue);
                OleDbDataReader reader = getDataReader(cmd, sqlText);

                reader.Read();
                if (!reader.HasRows)
                {
                    reader.Close();

                    int defaultTaskPMTypeID = 0;
                    int defaultRequestPMTypeID = 0;

                    // The default PM type IDs come from the first row of tblPreferences and stay 0
                    // if that table is empty. A NULL column gives "" from ToString, which
                    // Convert.ToInt32 rejects, and that surfaces as the wrapped exception.
                    reader = getDataReader(cmd, "SELECT lngDefaultTaskPMTypeID, lngDefaultRequestPMTypeID FROM tblPreferences");
                    reader.Read();
                    if (reader.HasRows)
                    {
                        defaultTaskPMTypeID = Convert.ToInt32(reader.GetValue(0).ToString());
                        defaultRequestPMTypeID = Convert.ToInt32(reader.GetValue(1).ToString());
                    }
                    reader.Close();

                    // A new model gets the fixed description 'Model Description' and the period
                    // 'Monthly'. ysnMetered is written as 1 or 0.
                    sqlText = "Insert into tblMCMN (strModelClass, strModelNumber, strDescription, strPMPeriod, ysnMetered, lngDefaultTaskPMTypeID, lngDefaultRequestPMTypeID) ";
                    sqlText += "Values(";
                    sqlText = sqlText + sMCValue + ", ";
                    sqlText = sqlText + sMNValue + ", ";
                    sqlText += "'Model Description', 'Monthly', ";
                    sqlText = sqlText + (yMetered ? "1" : "0") + ", ";
                    // checkNulls quotes the numbers, so a default of 0 is written as '0'.
                    sqlText = sqlText + checkNulls(defaultTaskPMTypeID.ToString()) + ", ";
                    sqlText = sqlText + checkNulls(defaultRequestPMTypeID.ToString()) + ")";
                    cmd.CommandText = sqlText;
                    cmd.ExecuteNonQuery();

                    // The same command is reused so the new model's identity comes from this
                    // session's insert. That ID keys every meter row below.
                    cmd.CommandText = "SELECT @@IDENTITY";
                    sID = Convert.ToString(cmd.ExecuteScalar());

                    // Meter rows are only created for metered models. For unmetered ones, sID is
                    // returned with no meters.
                    if (yMetered)
                    {
                        // For this serial number literal, a Copier gets six named meters and a
                        // Printer gets two. Any other class leaves newMeters true and falls
                        // through to the numbered meters below.
                        if (serialNumber == "508889")
                        {
                            if (sMCValue == "'Copier'")
                            {
                                newMeters = false;
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'B/W Copy Meter')", sID);
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'Color Copy Meter')", sID);
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'B/W Print Meter')", sID);
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'Color Print Meter')", sID);
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'Scans')", sID);
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'Fax')", sID);
                                cmd.ExecuteNonQuery();
                            }
                            else if (sMCValue == "'Printer'")
                            {
                                newMeters = false;
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'B/W Print Meter')", sID);
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'Color Print Meter')", sID);
                                cmd.ExecuteNonQuery();
                            }
                        }

                        // For this serial number literal, the model gets Black and Color meters
                        // whatever its class.
                        if (serialNumber == "523024")
                        {
                            newMeters = false;
                            cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'Black')", sID);
                            cmd.ExecuteNonQuery();
                            cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'Color')", sID);
                            cmd.ExecuteNonQuery();
                        }

                        // Numbered meters: for example, iNumberOfMeters = 3 inserts Meter1, Meter2
                        // and Meter3. A value of zero or less inserts none.
                        if (newMeters)
                        {
                            for (int jj = 1; jj < iNumberOfMeters + 1; jj++)
                            {
                                cmd.CommandText = string.Format("Insert into tblMCMNMeter (lngMCMNID, strMeterName) Values({0}, 'Meter" + jj.ToString() + "')", sID);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                else
                    sID = reader.GetValue(0).ToString();

                // Closes whichever reader is current: the lookup reader when the model exists, or
                // the preferences reader when it was created.
                reader.Close();

                return sID;
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.checkMCMNExists(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Returns true when the query finds no rows, and false when at least one row matches.
        /// </summary>
        public static bool isUnique(OleDbCommand cmd, string sField, string sTable, string sWhere)
        {
            try
            {
                string sqlText = "";

                // sWhere is used verbatim, so the caller must supply a complete condition with
                // quoted literals, for example "strX " + checkNullsSQL(value).
                sqlText = string.Format("SELECT {0} from {1} WHERE {2}", sField, sTable, sWhere);
                OleDbDataReader reader = getDataReader(cmd, sqlText);
                reader.Read();

                if (!reader.HasRows)
                {
                    reader.Close();
                    return true;
                }
                else
                {
                    reader.Close();
                    return false;
                }
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.isUnique(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Returns the first column of the first row as a string, or "" when there are no rows.
        /// </summary>
        public static string getDataField(OleDbCommand cmd, string sqlText)
        {
            string sValue = "";
            try
            {
                OleDbDataReader reader = getDataReader(cmd, sqlText);
                reader.Read();

                if (reader.HasRows)
                    sValue = reader.GetValue(0).ToString();

                reader.Close();

                return sValue;
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.getDataField(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Reads sField for this equipment and contract pair, first from
        /// tblServiceEquipmentContract and then from tblServiceEquipmentContractAccessory. Returns
        /// "" when neither table has the row.
        /// </summary>
        public static string getSESECValue(long lngSEID, long lngSECID, string sField)
        {
            string sValue = "";

            // The connection is opened before the try block, so a failure to open reaches the
            // caller unwrapped.
            OleDbConnection ADOCnn = new OleDbConnection(ConnectionString);
            ADOCnn.Open();
            OleDbCommand ADOCmd = new OleDbCommand();
            ADOCmd.Connection = ADOCnn;
            OleDbDataReader ADOReader = null;

            try
            {
                //first is it in SEC
                ADOReader = DatabaseHelper.getDataReader(ADOCmd, String.Format("SELECT {0} FROM tblServiceEquipmentContract WHERE lngSECID={1} and lngSEID={2}", sField, lngSECID, lngSEID));
                ADOReader.Read();
                if (ADOReader.HasRows)
                    sValue = ADOReader.GetValue(0).ToString();
                else  //if not then its in SEA
                {
                    // The first reader must be closed before the accessory query can run on the
                    // same connection.
                    ADOReader.Close();
                    ADOReader = DatabaseHelper.getDataReader(ADOCmd, String.Format("SELECT {0} FROM tblServiceEquipmentContractAccessory WHERE lngSECID={1} and lngSEID={2}", sField, lngSECID, lngSEID));
                    ADOReader.Read();
                    if (ADOReader.HasRows)
                        sValue = ADOReader.GetValue(0).ToString();
                }

                // Everything this method created is disposed, because it owns its own connection.
                ADOReader.Close();
                ADOReader.Dispose();
                ADOCmd.Dispose();
                ADOCnn.Dispose();
                return sValue;
            }
            catch (Exception Err)
            {
                // Disposing the connection closes it, which also ends any reader still open on it.
                ADOCnn.Dispose();
                throw new Exception(string.Format("db.getSESECValue(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Same result as getDataField, but it opens and disposes its own connection from
        /// ConnectionString instead of using a caller's command.
        /// </summary>
        public static string getDataField2(string sqlText)
        {
            string sValue = "";

            OleDbConnection ADOCnn = new OleDbConnection(ConnectionString);
            ADOCnn.Open();
            OleDbCommand ADOCmd = new OleDbCommand();
            ADOCmd.Connection = ADOCnn;
            OleDbDataReader ADOReader = null;

            try
            {
                ADOReader = DatabaseHelper.getDataReader(ADOCmd, sqlText);

                ADOReader.Read();
                if (ADOReader.HasRows)
                    sValue = ADOReader.GetValue(0).ToString();

                ADOReader.Close();
                ADOReader.Dispose();
                ADOCmd.Dispose();
                ADOCnn.Dispose();

                return sValue;
            }
            catch (Exception Err)
            {
                ADOCnn.Dispose();
                throw new Exception(string.Format("db.getDataField2(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Turns text into a single-quoted SQL literal, or into the bare word null when the input
        /// is null or empty. Single quotes and semicolons are removed rather than escaped,
        /// backslash-quote becomes a plain quote, and trailing NUL characters are dropped. Example:
        /// O'Neil; 5\" becomes 'ONeil 5"'.
        /// </summary>
        public static string parseChars(string sData)
        {
            try
            {
                if (string.IsNullOrEmpty(sData))
                    return "null";

                string goodData = sData.Replace("'", "");
                goodData = goodData.Replace("\\\"", "\"");
                goodData = goodData.Replace(";", "");
                goodData = goodData.TrimEnd(new char[] { '\0' });

                return string.Format("'{0}'", goodData);
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.parseChars(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Returns a comparison fragment for a WHERE clause: " Is Null " for null or empty input,
        /// otherwise an equality with single quotes doubled. Example: O'Neil gives = 'O''Neil'.
        /// </summary>
        public static string checkNullsSQL(string sData)
        {
            try
            {
                if (string.IsNullOrEmpty(sData))
                    return " Is Null ";

                string goodData = sData.Replace("'", "''");

                return string.Format("= '{0}'", goodData);
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.checkNullsSQL(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Cuts the text to iLength characters before cleaning it with checkNullsChars, so the
        /// result can be shorter still once quotes and semicolons are removed. A negative iLength
        /// makes Substring throw, which is rethrown as a wrapped exception.
        /// </summary>
        public static string checkNullsCharsTrunc(string sData, int iLength)
        {
            try
            {
                if (string.IsNullOrEmpty(sData))
                    return "null";

                if (sData.Length > iLength)
                    sData = sData.Substring(0, iLength);

                return checkNullsChars(sData);
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.checkNullsCharsTrunc(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Returns a quoted literal with dollar signs removed and single quotes doubled, or the
        /// bare word null for empty input. Example: $1,200 becomes '1,200'.
        /// </summary>
        public static string checkNulls(string sData)
        {
            try
            {
                if (string.IsNullOrEmpty(sData))
                    return "null";

                string goodData = sData.Replace("$", "").Replace("'", "''");

                return string.Format("'{0}'", goodData);
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.checkNulls(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Turns null into "" and returns any other string unchanged.
        /// </summary>
        public static string checkEmpty(string sData)
        {
            try
            {
                if (string.IsNullOrEmpty(sData))
                    return "";

                return string.Format("{0}", sData);
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.checkNulls(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Returns "" for null, empty, or exactly ", , ". Any other text is returned with CRLF
        /// appended, so lines left empty drop out when the results are joined.
        /// </summary>
        public static string checkEmptyAddLineFeed(string sData)
        {
            try
            {
                if (string.IsNullOrEmpty(sData) || sData.Equals(", , "))
                    return "";

                return string.Format("{0}\r\n", sData);
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.checkEmptyAddLineFeed(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Same as checkNulls, but empty input becomes an unquoted 0 instead of null.
        /// </summary>
        public static string checkNullsZero(string sData)
        {
            try
            {
                if (string.IsNullOrEmpty(sData))
                    return "0";

                string goodData = sData.Replace("$", "").Replace("'", "''");

                return string.Format("'{0}'", goodData);
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.checkNulls(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Gives the same output as parseChars for any input, using the same quote, semicolon,
        /// backslash-quote and NUL handling. checkMCMNExists and checkNullsCharsTrunc depend on
        /// this exact format.
        /// </summary>
        public static string checkNullsChars(string sData)
        {
            try
            {
                if (string.IsNullOrEmpty(sData))
                    return "null";

                string goodData = null;

                try
                {
                    goodData = sData.Replace("'", "");
                    goodData = goodData.Replace("\\\"", "\"");
                    goodData = goodData.Replace(";", "");
                    goodData = goodData.TrimEnd(new char[] { '\0' });
                }
                catch (ArgumentException)
                {
                }

                return string.Format("'{0}'", goodData);
            }
            catch (Exception Err)
            {
                throw new Exception(string.Format("db.checkNullsChars(): {0}", Err.Message));
            }
        }

        /// <summary>
        /// Keeps only the date part of dtmDate and adds dblTime, which is read as a fraction of a
        /// day, rounded to whole minutes. Example: 0.3 gives 7.2 hours, so hi = 7 and lo =
        /// round(0.2 * 60) = 12, and the result is 07:12 on that date.
        /// </summary>
        public static DateTime addTimeToDate(double dblTime, DateTime dtmDate)
        {
            double hi = Math.Truncate(dblTime * 24);
            // Rounding to whole minutes absorbs floating-point error. For example, 0.3 * 24
            // evaluates just under 7.2, yet lo still comes out as 12.
            double lo = Math.Round(((dblTime * 24) - hi) * 60, MidpointRounding.AwayFromZero);

            // A fraction very close to a whole hour can round lo up to 60. TimeSpan accepts 60
            // minutes and carries it into the next hour.
            TimeSpan t = new TimeSpan(Convert.ToInt32(hi), Convert.ToInt32(lo), 0);
            dtmDate = dtmDate.Date + t;

            return dtmDate;
        }

        /// <summary>
        /// Converts a fraction of a day into hours and whole minutes, the same way addTimeToDate
        /// does. For example, 0.5 gives 12:00 and 1.25 gives 30:00.
        /// </summary>
        public static TimeSpan getTimeSpan(double dblTime)
        {
            TimeSpan tsTime = TimeSpan.Zero;

            double hi = Math.Truncate(dblTime * 24);
            double lo = Math.Round(((dblTime * 24) - hi) * 60, MidpointRounding.AwayFromZero);
            tsTime = new TimeSpan(Convert.ToInt32(hi), Convert.ToInt32(lo), 0);

            return tsTime;
        }

        public static string ConvertYesNo(bool bValue)
        {
            if (bValue)
                return "Yes";
            else
                return "No";
        }

        /// <summary>
        /// Each of these methods overwrites its static list rather than appending to it, so calling
        /// one again is harmless.
        /// </summary>
        public static void getInvoice_FieldList()
        {
            tblInvoice_FieldList = "tblInvoice.strInvoiceNumber, tblInvoice.strType, tblInvoice.strBillTo, tblInvoice.strShipTo, tblInvoice.dtmDate, tblInvoice.strCustomerPO, tblInvoice.strOrderSource, tblInvoice.strPaymentTerms, tblInvoice.strSalesman, ";
            tblInvoice_FieldList += "tblInvoice.strShippedVia, tblInvoice.memComments, tblInvoice.ysnPrinted, tblInvoice.strStatus, tblInvoice.strSalesOrderNumber, tblInvoice.lngSECID, tblInvoice.lngSEID, tblInvoice.ysnExported, tblInvoice.ysnTaxOnTax, tblInvoice.ysnTaxByLineItem, tblInvoice.dblSubTotal, ";
            tblInvoice_FieldList += "tblInvoice.dblOC, tblInvoice.dblTax, tblInvoice.dblDiscount, tblInvoice.lngRecordStatus, tblInvoice.dblExpense, tblInvoice.lngConsolidateID, tblInvoice.intProjectInvoiceType, tblInvoice.ysnPaidInFull, tblInvoice.ysnArchived, tblInvoice.ysnShipToTax, ";
            tblInvoice_FieldList += "tblInvoice.lngID, tblInvoice.ysnSECompanyOwned, tblInvoice.sLastModifiedUser, tblInvoice.dtmLastModified, tblInvoice.sVoidUser, tblInvoice.iVoidMethod, tblInvoice.dblExchangeRate, tblInvoice.lngCurrencyID, tblInvoice.lngRequesterID, tblInvoice.lngTransactionTypeID, tblInvoice.sDeptReference ";
        }

        public static void getSE_FieldList()
        {
            tblSE_FieldList = "tblServiceEquipment.lngSEID, tblServiceEquipment.strSerialNumber,  tblServiceEquipment.strUnitID, tblServiceEquipment.strCustomerID, tblServiceEquipment.dtmMWEDate, tblServiceEquipment.strLocation, tblServiceEquipment.strModemNumber, tblServiceEquipment.dtmInstallDate, ";
            tblSE_FieldList += "tblServiceEquipment.dtmPurchaseDate, tblServiceEquipment.lngPMDays, tblServiceEquipment.dtmPMLastDate, tblServiceEquipment.dtmLastServiceDate, tblServiceEquipment.memNextCallComments, tblServiceEquipment.strSupplierID, tblServiceEquipment.ysnActive, tblServiceEquipment.ysnMetered, ";
            tblSE_FieldList += "tblServiceEquipment.strLabourRateID, tblServiceEquipment.strTravelRateID, tblServiceEquipment.intLabourIncludedFlag, tblServiceEquipment.intTravelIncludedFlag, tblServiceEquipment.intLabourSurchargeFlag, tblServiceEquipment.intTravelSurchargeFlag, ";
            tblSE_FieldList += "tblServiceEquipment.intPMFrequencyFlag, tblServiceEquipment.strPMPeriod, tblServiceEquipment.dtmPMStartDate, tblServiceEquipment.lngPMClicks, tblServiceEquipment.lngPMLastMeter, tblServiceEquipment.dblCost, tblServiceEquipment.dblLabourSurcharge, tblServiceEquipment.dblTravelSurcharge, tblServiceEquipment.lngMCMNID, ";
            tblSE_FieldList += "tblServiceEquipment.dblMileagePrice, tblServiceEquipment.ysnPMFixedSchedule, tblServiceEquipment.ysnChild, tblServiceEquipment.strIPAddress, tblServiceEquipment.strSEEmail, tblServiceEquipment.lngRequesterID, tblServiceEquipment.ysnSECompanyOwned, tblServiceEquipment.strDescription, tblServiceEquipment.strPONumber ";
        }

        public static void getSEC_FieldList()
        {
            tblSEC_FieldList = "tblServiceEquipmentContract.lngSECID, tblServiceEquipmentContract.lngSEID, tblServiceEquipmentContract.strCustomerID, tblServiceEquipmentContract.strContractID, tblServiceEquipmentContract.strDescription, tblServiceEquipmentContract.dtmStartDate, tblServiceEquipmentContract.dtmEndDate, tblServiceEquipmentContract.strContractTerm, tblServiceEquipmentContract.strBillingIntervalPeriod, ";
            tblSEC_FieldList += "tblServiceEquipmentContract.strBillingIntervalMeter, tblServiceEquipmentContract.intLabourIncludedFlag, tblServiceEquipmentContract.intLabourSurchargeFlag, tblServiceEquipmentContract.strLabourRateID, tblServiceEquipmentContract.intTravelIncludedFlag, tblServiceEquipmentContract.intTravelSurchargeFlag,  ";
            tblSEC_FieldList += "tblServiceEquipmentContract.strTravelRateID, tblServiceEquipmentContract.lngDefaultPriority, tblServiceEquipmentContract.memServiceContractText, tblServiceEquipmentContract.ysnUseEstimate, tblServiceEquipmentContract.ysnActive, tblServiceEquipmentContract.ysnMetered, tblServiceEquipmentContract.ysnBilled, tblServiceEquipmentContract.ysnZoneCharge, ";
            tblSEC_FieldList += "tblServiceEquipmentContract.dblLabourHoursRemaining, tblServiceEquipmentContract.dblTravelHoursRemaining, tblServiceEquipmentContract.ysnCancelled, tblServiceEquipmentContract.intInterestCompoundPeriodFlag, tblServiceEquipmentContract.dblInterestRate, tblServiceEquipmentContract.dblBuyOutRate, ";
            tblSEC_FieldList += "tblServiceEquipmentContract.ysnLease, tblServiceEquipmentContract.ysnPeriodBillingInArrears, tblServiceEquipmentContract.strCustomerPO, tblServiceEquipmentContract.strProviderID, tblServiceEquipmentContract.dblLabourSurcharge, tblServiceEquipmentContract.dblTravelSurcharge, tblServiceEquipmentContract.dblBaseCharge, tblServiceEquipmentContract.dblZoneCharge, ";
            tblSEC_FieldList += "tblServiceEquipmentContract.dblAccessoryCharge, tblServiceEquipmentContract.dblTotalContractValue, tblServiceEquipmentContract.dblABTD, tblServiceEquipmentContract.dblContractValue, tblServiceEquipmentContract.dblLabourHoursIncluded, tblServiceEquipmentContract.dblTravelHoursIncluded, tblServiceEquipmentContract.strBillToID_PB, ";
            tblSEC_FieldList += "tblServiceEquipmentContract.ysnManualZone, tblServiceEquipmentContract.ysnCopyBlock, tblServiceEquipmentContract.strEmailStatus, tblServiceEquipmentContract.ysnEmailAuto, tblServiceEquipmentContract.dblRenewalBaseCharge, tblServiceEquipmentContract.ysnArchived, tblServiceEquipmentContract.ysnIgnoreYieldAlerts, tblServiceEquipmentContract.dblBaseRenewalRate, ";
            tblSEC_FieldList += "tblServiceEquipmentContract.dblAdditionalRenewalRate, tblServiceEquipmentContract.dblMeterRenewalRate, tblServiceEquipmentContract.dblExchangeRate, tblServiceEquipmentContract.lngCurrencyID, tblServiceEquipmentContract.dblOneTimeCharge, tblServiceEquipmentContract.ysnOneTimeBilled, tblServiceEquipmentContract.dtmDateAdded, ";
            tblSEC_FieldList += "tblServiceEquipmentContract.intIncreaseType, tblServiceEquipmentContract.intRenewalType, tblServiceEquipmentContract.sIncreaseInterval, tblServiceEquipmentContract.ysnAutoIncrease, tblServiceEquipmentContract.dtmLastIncreasedDate, tblServiceEquipmentContract.dtmNextIncreaseDate, tblServiceEquipmentContract.dblAutoIncrease, ";
            tblSEC_FieldList += "tblServiceEquipmentContract.dblRenewalIncrease, tblServiceEquipmentContract.dblBaseIncreaseRate, tblServiceEquipmentContract.dblAdditionalIncreaseRate, tblServiceEquipmentContract.dblMeterIncreaseRate ";
        }

        public static void getTask_FieldList()
        {
            tblTask_FieldList = "tblServiceTask.lngServiceTaskID, tblServiceTask.strServiceTaskNumber, tblServiceTask.lngServiceRequestID, tblServiceTask.lngSEID, tblServiceTask.lngSECID, tblServiceTask.lngServiceTaskTypeID, tblServiceTask.lngPriorityID, tblServiceTask.dtmServiceTaskCreatedDate, ";
            tblTask_FieldList += "tblServiceTask.dblServiceTaskCreatedTime, tblServiceTask.dtmServiceTaskStartDate, tblServiceTask.dblServiceTaskStartTime, tblServiceTask.dtmServiceTaskEndDate, tblServiceTask.dblServiceTaskEndTime, tblServiceTask.dtmServiceTaskScheduledDate,  ";
            tblTask_FieldList += "tblServiceTask.dblServiceTaskScheduledTime, tblServiceTask.memDescription, tblServiceTask.dblServiceTaskETTR, tblServiceTask.ysnOpen, tblServiceTask.ysnRescheduled, tblServiceTask.lngRescheduleTypeID, tblServiceTask.memRescheduleNotes,  ";
            tblTask_FieldList += "tblServiceTask.lngRescheduledTaskID, tblServiceTask.ysnBilled, tblServiceTask.ysnCallBack, tblServiceTask.lngCallBackTaskID, tblServiceTask.ysnProblemAlert, tblServiceTask.ysnInHouse, tblServiceTask.intTaxGroupTypeID, tblServiceTask.strLabourRateID, ";
            tblTask_FieldList += "tblServiceTask.strTravelRateID, tblServiceTask.dblLabourSurcharge, tblServiceTask.dblTravelSurcharge, tblServiceTask.memInvoiceComments, tblServiceTask.ysnPMDue, tblServiceTask.ysnPMPerformed, tblServiceTask.ysnFlagTask, ";
            tblTask_FieldList += "tblServiceTask.memFlagTaskComments, tblServiceTask.strInvoiceNumber, tblServiceTask.dtmInvoiceDate, tblServiceTask.memWorkPerformed, tblServiceTask.lngResolutionCodeID, tblServiceTask.memNextTaskComments, ";
            tblTask_FieldList += "tblServiceTask.memLastTaskComments, tblServiceTask.dblBilledLabour, tblServiceTask.dblBilledTravel, tblServiceTask.dblBilledParts, tblServiceTask.dblPartsCost, tblServiceTask.intLabourIncludedFlag, tblServiceTask.intTravelIncludedFlag, ";
            tblTask_FieldList += "tblServiceTask.strCustomerPONumber, tblServiceTask.dblExpenseAmount, tblServiceTask.dblExpenseCost, tblServiceTask.lngKitID, tblServiceTask.lngReferenceID, tblServiceTask.memReference, tblServiceTask.sCreatedUser, tblServiceTask.ysnEstimate, ";
            tblTask_FieldList += "tblServiceTask.lngPaymentTypeID, tblServiceTask.sPaymentReference, tblServiceTask.dblDiscountParts, tblServiceTask.dblDiscountLabour, tblServiceTask.sDiscountPartsDesc, tblServiceTask.sDiscountLabourDesc, tblServiceTask.dblExchangeRate, tblServiceTask.lngCurrencyID ";
        }

        public static void getServiceRequest_FieldList()
        {
            tblServiceRequest_FieldList = "tblServiceRequest.lngServiceRequestID, tblServiceRequest.strShipTo, tblServiceRequest.strBillTo, tblServiceRequest.lngRequesterID, tblServiceRequest.lngServiceRequestTypeID, tblServiceRequest.dtmServiceRequestStartDate, ";
            tblServiceRequest_FieldList += "tblServiceRequest.dblServiceRequestStartTime, tblServiceRequest.dtmServiceRequestEndDate, tblServiceRequest.dblServiceRequestEndTime, tblServiceRequest.memDescription, tblServiceRequest.memNextRequestComments, ";
            tblServiceRequest_FieldList += "tblServiceRequest.memLastRequestComments, tblServiceRequest.ysnFollowUpRequired, tblServiceRequest.ysnFollowUpCompleted, tblServiceRequest.ysnOpen, tblServiceRequest.memNotes, tblServiceRequest.strSalesOrderNumber, tblServiceRequest.sOfflineReference, tblServiceRequest.strServiceRequestID ";
        }

        public static void getServiceTaskTech_FieldList()
        {
            tblServiceTaskTech_FieldList = "tblServiceTaskTech.lngServiceTaskTechID, tblServiceTaskTech.lngServiceTaskID, tblServiceTaskTech.strProviderID, tblServiceTaskTech.dtmAssignedDate, tblServiceTaskTech.dblAssignedTime, tblServiceTaskTech.dtmLabourStartDate, tblServiceTaskTech.dblLabourStartTime, ";
            tblServiceTaskTech_FieldList += "tblServiceTaskTech.dtmTravelStartDate, tblServiceTaskTech.dblTravelStartTime, tblServiceTaskTech.dtmLabourEndDate, tblServiceTaskTech.dblLabourEndTime, tblServiceTaskTech.dtmTravelEndDate, tblServiceTaskTech.dblTravelEndTime, tblServiceTaskTech.dblBilledLabourHours,  ";
            tblServiceTaskTech_FieldList += "tblServiceTaskTech.dblBilledTravelHours, tblServiceTaskTech.dblOverTimeTravelHours, tblServiceTaskTech.dblOverTimeLabourHours, tblServiceTaskTech.intMileage, tblServiceTaskTech.ysnCalculateMileage, tblServiceTaskTech.ysnWebClosed ";
        }

        /// <summary>
        /// These column names are unqualified, so a query joining a table that has the same names
        /// would be ambiguous.
        /// </summary>
        public static void getServiceTaskTechTime_FieldList()
        {
            tblServiceTaskTechTime_FieldList = "lngKeyID, lngServiceTaskTechID, dtmStartDate, dblStartTime, dtmEndDate, dblEndTime, dblOverTimeHours ";
        }

        public static void getProvider_FieldList()
        {
            // Most provider columns are unqualified, and only strZoneID names tblProviders.
            tblProvider_FieldList = "ProviderID, ProviderName, ProviderPhone, ProviderLogin, ProviderPassword, Active, tblProviders.strZoneID, strPagerPIN, ";
            tblProvider_FieldList += "lngLengthOfPage, strEmail, ysnWebAdmin, dblMileageCost, WarehouseID, sPIN, sPosition, dblBonus ";
        }

        public static void getPO_FieldList()
        {
            tblPO_FieldList = "tblPO.strPONumber, tblPO.strSupplierID, tblPO.strWarehouseID, tblPO.dtmDate, tblPO.strOrderedBy, tblPO.strPaymentTerms, tblPO.strFOB, tblPO.strShippedVia, tblPO.dtmNoticeDate, ";
            tblPO_FieldList += "tblPO.strApprovedBy, tblPO.dtmApprovedDate, tblPO.strStatus, tblPO.ysnReceived, tblPO.ysnPrinted, tblPO.memComments, tblPO.strSupplierInvoiceNumber, tblPO.ysnInvoiced, ";
            tblPO_FieldList += "tblPO.dtmSupplierInvoiceDate, tblPO.strTempPONumber, tblPO.dtmDateReceived, tblPO.ysnTaxOnTax, tblPO.ysnTaxByLineItem, tblPO.dblSubTotal, tblPO.dblOC, tblPO.dblDiscount, ";
            tblPO_FieldList += "tblPO.dblTax, tblPO.ysnExported, tblPO.strCustomerID, tblPO.lngRequesterID, tblPO.sCustomerPOInfo ";
        }

        public static void getSuppliers_FieldList()
        {
            tblSuppliers_FieldList = "tblSuppliers.SupplierID, tblSuppliers.SupplierName, tblSuppliers.TypeofSupplier, tblSuppliers.Address1, tblSuppliers.Address2, tblSuppliers.City, tblSuppliers.ZipCode, tblSuppliers.Country, tblSuppliers.Email, tblSuppliers.PaymentTerms, tblSuppliers.FedTaxID, ";
            tblSuppliers_FieldList += "tblSuppliers.Comments, tblSuppliers.txtCustomerNumber, tblSuppliers.lngTaxGroupID, tblSuppliers.ysnActive, tblSuppliers.Phone, tblSuppliers.Fax, tblSuppliers.OtherPhone, tblSuppliers.CreditLimit, tblSuppliers.strAttention, tblSuppliers.ysnExported,  ";
            tblSuppliers_FieldList += "tblSuppliers.State, tblSuppliers.lngCurrencyID ";
        }

        public static void getMCMN_FieldList()
        {
            // The first part ends with a comma but no space. The joined list is still valid SQL
            // because the next part starts directly with a column name.
            tblMCMN_FieldList = "tblMCMN.lngMCMNID, tblMCMN.strModelClass, tblMCMN.strModelNumber, tblMCMN.strDescription, tblMCMN.strManufacturer, tblMCMN.ysnMetered, tblMCMN.memComments, tblMCMN.intProblemAlertDays,";
            tblMCMN_FieldList += "tblMCMN.intCallBackDays, tblMCMN.intPMFrequencyFlag, tblMCMN.intPMDays, tblMCMN.lngPMClicks, tblMCMN.strPMPeriod, tblMCMN.curContractValue, tblMCMN.lngDefaultTaskPMTypeID, tblMCMN.lngDefaultRequestPMTypeID, tblMCMN.ysnPMFixedSchedule ";
        }

        /// <summary>
        /// Picks the date format string from Program.isUsingNetSuite: two-digit month/day/year with
        /// slashes when it is true, otherwise eight digits with no separators.
        /// </summary>
        public static string GetDateFormat()
        {
            if (Program.isUsingNetSuite)
                return "MM/dd/yy";
            else
                return "yyyyMMdd";
        }

        /// <summary>
        /// Returns the names of the providers assigned to tasks on this invoice, joined with "; ".
        /// Two matching rows give "X; Y", and no rows give "".
        /// </summary>
        public static string getTechNames(string InvoiceNumber)
        {
            OleDbConnection ADOCnn = new OleDbConnection(ConnectionString);
            ADOCnn.Open();
            OleDbCommand ADOCmd = new OleDbCommand();
            ADOCmd.Connection = ADOCnn;
            OleDbDataReader ADORs = null;

            try
            {
                string sListNames = "";
                string sqlText = "SELECT tblProviders.ProviderName FROM tblServiceTaskTech INNER JOIN tblServiceTask ON tblServiceTaskTech.lngServiceTaskID = tblServiceTask.lngServiceTaskID INNER JOIN  tblProviders ON tblServiceTaskTech.strProviderID = tblProviders.ProviderID WHERE (tblServiceTask.strInvoiceNumber = ?)";
                // OleDb binds "?" placeholders by position, so the parameter name is not used. A
                // null invoice number is sent as DBNull, and a NULL comparison matches no rows.
                ADOCmd.Parameters.AddWithValue("@InvoiceNumber", (object)InvoiceNumber ?? DBNull.Value);

                ADORs = DatabaseHelper.getDataReader(ADOCmd, sqlText);
                while (ADORs.Read())
                    sListNames = sListNames + string.Format("{0}; ", ADORs["ProviderName"].ToString());

                // Removes the separator left after the last name.
                sListNames = sListNames.TrimEnd(' ', ';');
                ADORs.Close();
                ADORs.Dispose();
                ADOCmd.Dispose();
                ADOCnn.Dispose();

                return sListNames;
            }
            catch (Exception Err)
            {
                ADOCnn.Dispose();
                throw new Exception(string.Format("db.getTechNames(): {0}", Err.Message));
            }
        }

    }
}
