using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class DataCenterTests
    {
        [Fact]
        public void RoutesEachFunctionToItsProviderAndRefusesAnUnknownName()
        {
            AudConfigFiles.Reset();
            AudCfgDataCenter center = AudCfgDataCenter.GlobalDataCenter;

            Assert.Equal(3, center.GetFunction("SapPropSchema").GetNodeListByXPath("function/sapPropertySet[@name='WorkOrderProps']/sapProperty").Count);
            Assert.Equal("General", center.GetFunction("ProjectExplorer").GetValueByXPath("function/config/tab/@name"));
            Assert.Equal("pass9", center.GetFunction("IVariable").GetValueByXPath("/function/variable[name='PASSW9']/value"));
            Assert.Equal("UG1", center.GetFunction("UndergroundCable").GetValueByXPath("/function/table[1]/Unit"));
            Assert.Throws<AudCfgException>(() => center.GetFunction("NoSuchFunction"));
        }
    }
}
