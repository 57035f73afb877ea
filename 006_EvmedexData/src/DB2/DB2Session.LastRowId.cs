namespace Evmedex.Data.DB2 {

    internal sealed partial class DB2Session {

        /// <summary>
        /// The table argument is not used: IDENTITY_VAL_LOCAL gives the identity value of the last
        /// single-row insert on this session's connection, whatever the table, and null when there
        /// was none.
        /// </summary>
        public long? GetLastRowId(string table) {
            return (long?)ExecuteScalar<decimal?>("SELECT IDENTITY_VAL_LOCAL() FROM SYSIBM.SYSDUMMY1");
        }

    }

}
