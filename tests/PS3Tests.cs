using System.Drawing;
using PS3;
using Xunit;

namespace Tests
{
    public class PS3Tests
    {
        [Fact]
        public void IconLoadsFromTheAssembly()
        {
            using (Bitmap bitmap = new cPS3().Bitmap)
                Assert.True(bitmap.Width > 0);
        }
    }
}
