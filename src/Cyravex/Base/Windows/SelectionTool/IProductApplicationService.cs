/*
 * A contract for finding application module identifiers as strings. They are looked up from a
 * device family, from a device with a solution graph, or from an article number.
 */
using System.Collections.Generic;
using Cyravex.Business.SelectionTool.Model;

namespace Cyravex.Base.Windows.SelectionTool
{
    public interface IProductApplicationService
    {
        string GetAssistentModule(DeviceFamily deviceFamily);

        string GetModule(string applicationModuleType, Device device, ISolutionGraph solutionGraph);

        IEnumerable<string> GetModules(Device device, ISolutionGraph solutionGraph);
        IEnumerable<string> GetModules(string articleNumber, bool inclusivDeviceType = false);
    }
}
