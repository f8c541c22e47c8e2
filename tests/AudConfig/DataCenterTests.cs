/*
 * Checks that AudCfgDataCenter hands out each named function from its source: the configuration
 * XML, the cfg variables or a zone table. It also checks that an unknown name is refused and that
 * saving writes a new function into the XML file.
 */
using System.IO;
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

            // A function whose text is not well-formed keeps its text after a failed query.
            AudCfgDataFunction broken = new AudCfgDataFunction("<function>");
            // The failed query must not replace or lose the stored text.
            Assert.Throws<AudCfgException>(() => broken.GetValueByXPath("/function"));
            Assert.Equal("<function>", broken.GetXml());

            // A function that the file lacks goes under its root element, after the declaration.
            AudConfigFiles.Reset();
            string xml = File.ReadAllText(AudConfigFiles.ConfigurationXml).Replace("name=\"labeling\"", "name=\"oldlabeling\"");
            // Renaming the labeling function and adding a declaration leaves a file without that
            // function, and the root element is no longer the first node.
            File.WriteAllText(AudConfigFiles.ConfigurationXml, "<?xml version=\"1.0\"?>\r\n" + xml);
            center.SetFunction("labeling", new AudCfgDataFunction("<function name=\"labeling\"><label linelabel=\"U|UG1\">Cable</label></function>"));
            center.SaveAll();
            // Clear drops the cached data, so the next GetFunction reads what SaveAll wrote to
            // disk.
            AudConfigFiles.Clear();
            Assert.Equal("Cable", center.GetFunction("labeling").GetValueByXPath("/function/label"));
        }
    }
}
