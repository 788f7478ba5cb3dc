// Stand-in for the maker's business model types that the control library names.
namespace Cyravex.Business.Model
{
    public interface IArticle
    {
        string Mlfb { get; }

        string Type { get; }
    }

    public interface IProduct
    {
        string ProductType { get; }

        string Type { get; }
    }

    public interface IProductType
    {
        string ProductType { get; }

        string Type { get; }
    }
}

namespace Cyravex.Business.SelectionTool.Model
{
    public class DeviceFamily
    {
    }

    public class Device
    {
    }

    public interface ISolutionGraph
    {
    }
}
