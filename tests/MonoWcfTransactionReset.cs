using System.Reflection;
using System.Transactions;
using Xunit.Sdk;

[assembly: Syvilin.Tests.MonoWcfTransactionReset]

namespace Syvilin.Tests
{
    /// <summary>
    /// Mono's net.tcp channels open a TransactionScope on the thread that opens them and only complete it on close,
    /// so that thread keeps an ambient transaction (SQLite then enlists in it, or throws "The current TransactionScope
    /// is already complete"). The tests run one after another on pool threads: each starts with none.
    /// </summary>
    public sealed class MonoWcfTransactionResetAttribute : BeforeAfterTestAttribute
    {
        private static readonly FieldInfo Ambient = typeof(Transaction).GetField("ambient", BindingFlags.NonPublic | BindingFlags.Static);

        public override void Before(MethodInfo methodUnderTest)
        {
            Ambient?.SetValue(null, null);
        }
    }
}
