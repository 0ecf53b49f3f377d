using System.Collections.Generic;

namespace Tallenex.Products
{
    /// <summary>
    /// The ids of installer components, as listed in the setup configuration file.
    /// </summary>
    public class ComponentIds : List<string>
    {
    }
}
