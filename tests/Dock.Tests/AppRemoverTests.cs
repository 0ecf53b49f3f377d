using System.IO;
using Xunit;

namespace Dock.Tests
{
    public class AppRemoverTests
    {
        [Fact]
        public void Placeholder()
        {
            Assert.True(Directory.Exists(Path.GetTempPath()));
        }
    }
}
