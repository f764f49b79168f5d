/*
 * Supplies benchmark suite definitions as LINQ to XML elements: one call returns all suites, and
 * the others return the OpenCL video chat, group chat and video editing suites.
 */
namespace Minotec.BenchmarkUtility
{
    using System.Xml.Linq;

    public interface IBaseXmlLoader
    {
        XElement GetAllSuites();
        XElement GetOpenCLVideoChatSuite();
        XElement GetOpenCLVideoGroupChatSuite();
        XElement GetOpenCLVideoChat2Suite();
        XElement GetOpenCLVideoGroupChat2Suite();
        XElement GetOpenCLVideoEditingSuite();
        XElement GetOpenCLVideoEditing4k1Suite();
        XElement GetOpenCLVideoEditing4k2Suite();
    }
}
