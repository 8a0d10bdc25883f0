// Stand-in for Unibill's ProductDefinition: a product added at run time (src passes none to Initialise).
namespace Unibill
{
    public class ProductDefinition
    {
    }
}
