-- Tables and columns that MS_ExportGen reads and writes (MariaDB, run with sql_mode=MSSQL).

-- Settings
CREATE TABLE tblOptions (
    strLogFilePath VARCHAR(255)
);

CREATE TABLE tblAccounting_Preferences (
    strExportFile1 VARCHAR(255),
    strExportFile3 VARCHAR(255),
    strPackage VARCHAR(50)
);

CREATE TABLE tblExportPaths (
    strCustomerExport VARCHAR(255),
    strInventoryExport VARCHAR(255),
    strSupplierExport VARCHAR(255)
);

CREATE TABLE tblAccounting_Accounts (
    ID INT,
    Type VARCHAR(10),
    AccountType VARCHAR(50),
    AccountNumber VARCHAR(50)
);

-- Lookups
CREATE TABLE tblStateProvince (
    Abbreviation VARCHAR(10),
    SPName VARCHAR(50)
);

CREATE TABLE tblTaxGroups (
    GroupID INT,
    GroupCode VARCHAR(50)
);

CREATE TABLE tblRegion (
    strRegionID VARCHAR(50),
    strRegionName VARCHAR(100)
);

CREATE TABLE tblPaymentTerms (
    PaymentTerm VARCHAR(50),
    sngNumDays INT
);

CREATE TABLE tblWarehouses (
    WarehouseID VARCHAR(50),
    WarehouseName VARCHAR(100)
);

CREATE TABLE tblTransactionTypes (
    lngTransactionTypeID INT,
    sType VARCHAR(50)
);

CREATE TABLE tblExpenseTypes (
    lngExpenseTypeID INT,
    strName VARCHAR(100)
);

CREATE TABLE tblProviders (
    ProviderID VARCHAR(50),
    ProviderName VARCHAR(100)
);

-- Customers
CREATE TABLE tblCustomers (
    CustomerID VARCHAR(50),
    CompanyName VARCHAR(100),
    TypeofCustomer VARCHAR(50),
    Address1 VARCHAR(100),
    Address2 VARCHAR(100),
    City VARCHAR(50),
    State VARCHAR(10),
    ZipCode VARCHAR(20),
    Country VARCHAR(50),
    TaxGroupID INT,
    strRegionID VARCHAR(50),
    Phone VARCHAR(30),
    OtherPhone VARCHAR(30),
    Fax VARCHAR(30),
    Email VARCHAR(100),
    strAttention VARCHAR(100),
    Comments TEXT,
    Active TINYINT(1) DEFAULT 0,
    strDefaultPaymentTerm VARCHAR(50),
    DiscountPercent DOUBLE,
    CreditLimit DOUBLE,
    QtyPricing TINYINT(1) DEFAULT 0,
    ysnCreditHold TINYINT(1) DEFAULT 0,
    strHeldBy VARCHAR(50),
    dtmHeldDate DATETIME,
    dblLabourSurcharge DOUBLE,
    dblTravelSurcharge DOUBLE,
    ysnProspect TINYINT(1) DEFAULT 0,
    ysnExported TINYINT(1) DEFAULT 0
);

CREATE TABLE tblBillTo (
    CustomerID VARCHAR(50),
    BillToID VARCHAR(50)
);

-- Invoices
CREATE TABLE tblInvoice (
    strInvoiceNumber VARCHAR(50),
    strType VARCHAR(10),
    strBillTo VARCHAR(50),
    strShipTo VARCHAR(50),
    dtmDate DATETIME,
    strCustomerPO VARCHAR(50),
    strOrderSource VARCHAR(50),
    strPaymentTerms VARCHAR(50),
    strSalesman VARCHAR(50),
    strShippedVia VARCHAR(50),
    memComments TEXT,
    strSalesOrderNumber VARCHAR(50),
    strStatus VARCHAR(20),
    lngTransactionTypeID INT,
    ysnExported TINYINT(1) DEFAULT 0
);

CREATE TABLE tblInvoiceLineItem (
    lngLineNumber INT,
    strInvoiceNumber VARCHAR(50),
    strItemNumber VARCHAR(50),
    strUnit VARCHAR(20),
    strDescription TEXT,
    ysnContract TINYINT(1) DEFAULT 0,
    dblPrice DOUBLE,
    ysnShowAmount TINYINT(1) DEFAULT 0,
    lngSEID INT,
    iLineType INT
);

CREATE TABLE tblInvoiceLineItemDetail (
    lngLineNumber INT,
    strSerialNumber VARCHAR(50),
    dblQuantity DOUBLE,
    dblCost DOUBLE,
    strWarehouseID VARCHAR(50)
);

CREATE TABLE tblInvoiceLineItemDiscount (
    lngLineNumber INT,
    strDescription VARCHAR(100),
    dblRate DOUBLE
);

CREATE TABLE tblInvoiceLineItemTaxDetail (
    lngLineNumber INT,
    strTaxName VARCHAR(50),
    dblTaxRate DOUBLE,
    dblTax DOUBLE
);

CREATE TABLE tblInvoiceOC (
    lngOCID INT,
    strInvoiceNumber VARCHAR(50),
    strDescription VARCHAR(100),
    dblAmount DOUBLE
);

CREATE TABLE tblInvoiceOCTaxDetail (
    lngOCID INT,
    strTaxName VARCHAR(50),
    dblTaxRate DOUBLE,
    dblTax DOUBLE
);

CREATE TABLE tblInvoiceExpenses (
    lngExpID INT,
    strInvoiceNumber VARCHAR(50),
    lngExpenseTypeID INT,
    strDescription TEXT,
    dblCost DOUBLE,
    dblPrice DOUBLE,
    dRetailPrice DOUBLE,
    dQuantity DOUBLE,
    dblPriceConverted DOUBLE,
    ysnContract TINYINT(1) DEFAULT 0
);

-- Service
CREATE TABLE tblServiceTask (
    lngServiceTaskID INT,
    strServiceTaskNumber VARCHAR(50),
    strInvoiceNumber VARCHAR(50)
);

CREATE TABLE tblServiceTaskTech (
    lngServiceTaskID INT,
    strProviderID VARCHAR(50)
);

CREATE TABLE tblServiceEquipment (
    lngSEID INT,
    strLocation VARCHAR(100)
);

-- Purchase orders
CREATE TABLE tblSuppliers (
    SupplierID VARCHAR(50),
    SupplierName VARCHAR(100),
    TypeofSupplier VARCHAR(50),
    Address1 VARCHAR(100),
    Address2 VARCHAR(100),
    City VARCHAR(50),
    State VARCHAR(10),
    ZipCode VARCHAR(20),
    Country VARCHAR(50),
    Email VARCHAR(100),
    PaymentTerms VARCHAR(50),
    FedTaxID VARCHAR(50),
    txtCustomerNumber VARCHAR(50),
    lngTaxGroupID INT,
    ysnActive TINYINT(1) DEFAULT 0,
    Phone VARCHAR(30),
    Fax VARCHAR(30),
    OtherPhone VARCHAR(30),
    CreditLimit DOUBLE,
    strAttention VARCHAR(100),
    ysnExported TINYINT(1) DEFAULT 0
);

CREATE TABLE tblPO (
    strPONumber VARCHAR(50),
    strSupplierID VARCHAR(50),
    strWarehouseID VARCHAR(50),
    dtmDate DATETIME,
    strOrderedBy VARCHAR(50),
    strPaymentTerms VARCHAR(50),
    strFOB VARCHAR(50),
    strShippedVia VARCHAR(50),
    dtmNoticeDate DATETIME,
    strApprovedBy VARCHAR(50),
    dtmApprovedDate DATETIME,
    strStatus VARCHAR(20),
    ysnReceived TINYINT(1) DEFAULT 0,
    memComments TEXT,
    strSupplierInvoiceNumber VARCHAR(50),
    dtmSupplierInvoiceDate DATETIME,
    dtmDateReceived DATETIME,
    dblSubTotal DOUBLE,
    ysnExported TINYINT(1) DEFAULT 0
);

CREATE TABLE tblPOLineItem (
    lngLineNumber INT,
    strPONumber VARCHAR(50),
    strItemNumber VARCHAR(50),
    dblQuantityOrdered DOUBLE,
    strUnitofMeasure VARCHAR(20),
    dblCost DOUBLE,
    strSupplierPartNumber VARCHAR(50),
    dblQuantityReceived DOUBLE,
    strDescription TEXT
);

CREATE TABLE tblPOLineItemDiscount (
    lngLineNumber INT,
    strDescription VARCHAR(100),
    dblRate DOUBLE
);

CREATE TABLE tblPOLineItemSerialized (
    lngLineNumber INT,
    strSerialNumber VARCHAR(50),
    dblCost DOUBLE
);

CREATE TABLE tblPOLineItemTaxDetail (
    lngLineNumber INT,
    strTaxName VARCHAR(50),
    dblTaxRate DOUBLE,
    dblTax DOUBLE
);

CREATE TABLE tblPOOC (
    lngOCID INT,
    strPONumber VARCHAR(50),
    strDescription VARCHAR(100),
    dblAmount DOUBLE
);

CREATE TABLE tblPOOCTaxDetail (
    lngOCID INT,
    strTaxName VARCHAR(50),
    dblTaxRate DOUBLE,
    dblTax DOUBLE
);

-- Inventory
CREATE TABLE tblCategory (
    CategoryID INT,
    Name VARCHAR(100)
);

CREATE TABLE tblInventory (
    ItemNumber VARCHAR(50),
    Description VARCHAR(255),
    Retail DOUBLE,
    Cost DOUBLE,
    UnitofMeasure VARCHAR(20),
    SupplierID VARCHAR(50),
    CategoryID INT,
    dblQIS DOUBLE,
    ysnExported TINYINT(1) DEFAULT 0
);

CREATE TABLE tblInventoryStockProf (
    ItemNumber VARCHAR(50),
    WarehouseID VARCHAR(50),
    ReorderPoint DOUBLE,
    ReorderQuantity DOUBLE
);
