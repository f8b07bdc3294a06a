using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Tests.GHSWizard
{
    /// <summary>
    /// Test double of IPrinterManagementService for the GHS repository, which asks it for the
    /// symbols of its pictograms. PrinterManagementService opens the Windows print server when it
    /// is made, so it does not load here; this answers GetSymbolById from the shipped catalogue
    /// the way the service reads its symbols, and refuses every other call.
    /// </summary>
    internal sealed class CatalogueSymbols : RealProxy
    {
        private readonly TalbeRiaDb db;

        private CatalogueSymbols(TalbeRiaDb db)
            : base(typeof(IPrinterManagementService))
        {
            this.db = db;
        }

        public static IPrinterManagementService Create(TalbeRiaDb db) => (IPrinterManagementService)new CatalogueSymbols(db).GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            if (call.MethodName != nameof(IPrinterManagementService.GetSymbolById))
                return new ReturnMessage(new NotSupportedException(call.MethodName), call);

            var id = (int)call.Args[0];
            DatabaseSymbolInfo symbol;
            lock (db)
                symbol = db.Symbols.ToArray().Where(s => s.Id == id)
                    .Select(s => DatabaseSymbolInfo.FromDatabase(s.Id, s.Name, s.Category.Name, s.Symbol)).SingleOrDefault();
            return new ReturnMessage(Task.FromResult(symbol), null, 0, call.LogicalCallContext, call);
        }
    }
}
