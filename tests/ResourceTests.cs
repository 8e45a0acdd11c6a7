using System.Drawing;
using Xunit;

namespace Valmebex.ATSMS.Remote.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void ImagesLoadTheirBitmaps() {
            foreach (Bitmap image in new[] { Images.CopyOne, Images.DeleteOne, Images.Move_Back, Images.Move_Next, Images.Status }) {
                Assert.Equal(new Size(16, 16), image.Size);
            }
        }
    }
}
