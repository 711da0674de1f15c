namespace MS_ExportGen {
    using System.Data;
    
    
    /// <summary>
    /// Collects the rows of one run. tblFilter holds the manual queue read from GenFilter.index;
    /// each other table holds Field1 .. FieldN in the order of its export file's header, then the
    /// ysnNew* flag that the file leaves out.
    /// </summary>
    public class DataSetFilter : DataSet {
        
        public DataSetFilter() {
            this.DataSetName = "DataSetFilter";
            this.tblFilter = new tblFilterDataTable();
            this.tblInvoice = new tblInvoiceDataTable();
            this.tblPO = new tblPODataTable();
            this.tblCustomer = new tblCustomerDataTable();
            this.tblInventory = new tblInventoryDataTable();
            this.tblSupplier = new tblSupplierDataTable();
            this.Tables.Add(this.tblFilter);
            this.Tables.Add(this.tblInvoice);
            this.Tables.Add(this.tblPO);
            this.Tables.Add(this.tblCustomer);
            this.Tables.Add(this.tblInventory);
            this.Tables.Add(this.tblSupplier);
        }
        
        public tblFilterDataTable tblFilter { get; private set; }
        
        public tblInvoiceDataTable tblInvoice { get; private set; }
        
        public tblPODataTable tblPO { get; private set; }
        
        public tblCustomerDataTable tblCustomer { get; private set; }
        
        public tblInventoryDataTable tblInventory { get; private set; }
        
        public tblSupplierDataTable tblSupplier { get; private set; }
        
        /// <summary>
        /// Adds the string columns Field1 .. FieldN, then the bool flag column.
        /// </summary>
        private static void addFieldColumns(DataTable table, int iFields, string sFlagName) {
            for (int i = 1; i <= iFields; i++) {
                table.Columns.Add("Field" + i.ToString(), typeof(string));
            }
            table.Columns.Add(sFlagName, typeof(bool));
        }
        
        /// <summary>
        /// P1 holds the record type code (I, P, CUST, ITEM, SUP) and P2 the record key.
        /// </summary>
        public class tblFilterDataTable : TypedTableBase<tblFilterRow> {
            
            public tblFilterDataTable() {
                this.TableName = "tblFilter";
                this.Columns.Add("P1", typeof(string));
                this.Columns.Add("P2", typeof(string));
            }
            
            public int Count {
                get { return this.Rows.Count; }
            }
            
            public tblFilterRow this[int index] {
                get { return (tblFilterRow)this.Rows[index]; }
            }
            
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new tblFilterRow(builder);
            }
        }
        
        public class tblFilterRow : DataRow {
            
            internal tblFilterRow(DataRowBuilder rb) : base(rb) {
            }
            
            public string P1 {
                get { return (string)this["P1"]; }
            }
            
            public string P2 {
                get { return (string)this["P2"]; }
            }
        }
        
        public class tblInvoiceDataTable : TypedTableBase<tblInvoiceRow> {
            
            public tblInvoiceDataTable() {
                this.TableName = "tblInvoice";
                addFieldColumns(this, 37, "ysnNewInvoice");
            }
            
            public tblInvoiceRow NewtblInvoiceRow() {
                return (tblInvoiceRow)this.NewRow();
            }
            
            public void AddtblInvoiceRow(tblInvoiceRow row) {
                this.Rows.Add(row);
            }
            
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new tblInvoiceRow(builder);
            }
        }
        
        public class tblInvoiceRow : DataRow {
            
            internal tblInvoiceRow(DataRowBuilder rb) : base(rb) {
            }
        }
        
        public class tblPODataTable : TypedTableBase<tblPORow> {
            
            public tblPODataTable() {
                this.TableName = "tblPO";
                addFieldColumns(this, 36, "ysnNewPO");
            }
            
            public tblPORow NewtblPORow() {
                return (tblPORow)this.NewRow();
            }
            
            public void AddtblPORow(tblPORow row) {
                this.Rows.Add(row);
            }
            
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new tblPORow(builder);
            }
        }
        
        public class tblPORow : DataRow {
            
            internal tblPORow(DataRowBuilder rb) : base(rb) {
            }
        }
        
        public class tblCustomerDataTable : TypedTableBase<tblCustomerRow> {
            
            public tblCustomerDataTable() {
                this.TableName = "tblCustomer";
                addFieldColumns(this, 37, "ysnNewCustomer");
            }
            
            public tblCustomerRow NewtblCustomerRow() {
                return (tblCustomerRow)this.NewRow();
            }
            
            public void AddtblCustomerRow(tblCustomerRow row) {
                this.Rows.Add(row);
            }
            
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new tblCustomerRow(builder);
            }
        }
        
        public class tblCustomerRow : DataRow {
            
            internal tblCustomerRow(DataRowBuilder rb) : base(rb) {
            }
        }
        
        public class tblInventoryDataTable : TypedTableBase<tblInventoryRow> {
            
            public tblInventoryDataTable() {
                this.TableName = "tblInventory";
                addFieldColumns(this, 14, "ysnNewInventory");
            }
            
            public tblInventoryRow NewtblInventoryRow() {
                return (tblInventoryRow)this.NewRow();
            }
            
            public void AddtblInventoryRow(tblInventoryRow row) {
                this.Rows.Add(row);
            }
            
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new tblInventoryRow(builder);
            }
        }
        
        public class tblInventoryRow : DataRow {
            
            internal tblInventoryRow(DataRowBuilder rb) : base(rb) {
            }
        }
        
        public class tblSupplierDataTable : TypedTableBase<tblSupplierRow> {
            
            public tblSupplierDataTable() {
                this.TableName = "tblSupplier";
                addFieldColumns(this, 22, "ysnNewSupplier");
            }
            
            public tblSupplierRow NewtblSupplierRow() {
                return (tblSupplierRow)this.NewRow();
            }
            
            public void AddtblSupplierRow(tblSupplierRow row) {
                this.Rows.Add(row);
            }
            
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new tblSupplierRow(builder);
            }
        }
        
        public class tblSupplierRow : DataRow {
            
            internal tblSupplierRow(DataRowBuilder rb) : base(rb) {
            }
        }
    }
}
namespace MS_ExportGen.DataSetFilterTableAdapters {
    
    
    public class DataSetFilter {
        public DataSetFilter() {
        }
    }
}
