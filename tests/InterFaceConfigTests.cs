/*
 * Checks that the config builds adapters and card readers from a class name in the
 * CheckUpInterFace namespace, and returns null for a name that has no such class.
 */
using Xunit;

namespace CheckUpInterFace.Tests
{
    public class InterFaceConfigTests
    {
        [Fact]
        public void LoadsEachAdapterAndTheCardReaderByClassName()
        {
            InterFaceConfig config = new InterFaceConfig();
            foreach (string name in new[] { "BraviMex", "RegInfo_PelsaVo", "RegInfo_Hh_TorlaNo", "OutputPelvoVik" })
                Assert.Equal("CheckUpInterFace." + name, config.CheckUpConfig(name).GetType().FullName);
            Assert.IsType<OutCardMoney>(config.CardConfig("OutCardMoney"));
            Assert.Null(config.CheckUpConfig("NoSuchAdapter"));
            Assert.Null(config.CardConfig("NoSuchReader"));
        }
    }
}
