namespace MS_ExportGen.DataSetFilterTableAdapters {
    
    
    public class DataSetFilter {
        public DataSetFilter() {
        }
    }
}
