/*
 * Reads and writes the ExceptionCode table through MobileScanDatabase and adds queries that pick
 * codes by type, language and profile key. The order and item queries include BothParcelAndOrders
 * codes, while the load-scan query does not.
 */
using System.Collections.Generic;
using System.Linq;
using MobileScan.Json.Enum;
using MobileScan.Shared.Database;
using MobileScan.Shared.Model;

namespace MobileScan.Shared.Repository
{
    public class ExceptionCodeRepository : BaseRepository
    {
        private const string ExceptionCodeTableName = "ExceptionCode";

        public ExceptionCodeRepository(MobileScanDatabase database) : base(database)
        {
        }

        public override string TableName => ExceptionCodeTableName;

        public Model.ExceptionCode Get(int id)
        {
            return Db.GetEntity<Model.ExceptionCode>(id);
        }

        public IEnumerable<Model.ExceptionCode> List()
        {
            return Db.GetEntities<Model.ExceptionCode>();
        }

        public int Save(Model.ExceptionCode exceptionCode)
        {
            return Db.SaveEntity(exceptionCode);
        }

        public int Delete(int id)
        {
            return Db.DeleteEntity<Model.ExceptionCode>(id);
        }

        /// <summary>
        /// Codes of type Orders or BothParcelAndOrders for the given language and profile.
        /// </summary>
        public IEnumerable<Model.ExceptionCode> GetForOrders(LanguageEnum language, string profileKey)
        {
            // Each ? is bound in argument order: two types, then language, then profile key. The
            // parentheses keep the OR inside the type test. Without them, AND binds tighter, and
            // BothParcelAndOrders codes of any language or profile would match. A null profileKey
            // matches no rows, since = against NULL is never true in SQL.
            return Db.GetQuery<Model.ExceptionCode>("select * from ExceptionCode where (Type=? or Type =?) and Language=? and ProfileKey = ?",
                ExceptionCodeTypeEnum.Orders,
                ExceptionCodeTypeEnum.BothParcelAndOrders,
                language,
                profileKey);
        }

        /// <summary>
        /// Codes of type Parcel or BothParcelAndOrders, so the shared codes are listed for both orders and
        /// items.
        /// </summary>
        public IEnumerable<Model.ExceptionCode> GetForItems(LanguageEnum language, string profileKey)
        {
            // Same shape as GetForOrders with Parcel as the first type, so a code of type
            // BothParcelAndOrders appears in both lists.
            return Db.GetQuery<Model.ExceptionCode>("select * from ExceptionCode where (Type=? or Type =?) and Language =? and ProfileKey=?",
                ExceptionCodeTypeEnum.Parcel,
                ExceptionCodeTypeEnum.BothParcelAndOrders,
                language,
                profileKey);
        }

        /// <summary>
        /// Only LoadScanOnly codes; BothParcelAndOrders codes are not included here.
        /// </summary>
        public IEnumerable<Model.ExceptionCode> GetForLoadScanOnly(LanguageEnum language, string profileKey)
        {
            return Db.GetQuery<Model.ExceptionCode>("select * from ExceptionCode where Type=? and Language=? and ProfileKey=?",
                ExceptionCodeTypeEnum.LoadScanOnly,
                language,
                profileKey);
        }

        public Model.ExceptionCode GetExceptionByCode(string code, LanguageEnum language, string profileKey)
        {
            // The code, language and profile key must all match. With no match FirstOrDefault
            // gives null. With duplicate rows, whichever row the query returns first is used,
            // since there is no ORDER BY.
            return Db.GetQuery<Model.ExceptionCode>("select * from ExceptionCode where code=? and Language=? and ProfileKey=?", code, language, profileKey).FirstOrDefault();
        }
    }
}
