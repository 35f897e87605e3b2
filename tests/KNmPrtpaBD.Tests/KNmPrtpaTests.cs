using KNmPrtpaBD;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmPrtpaBD.Tests
{
    /// <summary>
    /// Tests of KNmPrtpa, called as the COM host calls it.
    /// </summary>
    public class KNmPrtpaTests
    {
        #region Antes de Set_Appserver
        [Fact]
        public void CallBeforeSetAppserverThrowsComException()
        {
            KNmPrtpa prtpa = new KNmPrtpa();
            object dataOut;
            string error;

            Assert.Throws<COMException>(() => prtpa.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        }
        #endregion
    }
}
