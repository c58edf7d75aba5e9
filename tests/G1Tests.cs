using System.Collections;
using Xunit;

namespace Tests
{
    public class G1Tests
    {
        [Fact]
        public void G1_HeThong_1_GetSystem_reads_settings()
        {
            var c = TestDb.Conn;
            TestDb.Setting("g1.test", "42");
            Hashtable h = new BusinessLogic.HeThong().GetSystem();
            Assert.Equal("42", h["g1.test"]);
        }
    }
}
