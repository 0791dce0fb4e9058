/*
 * Checks that EncodeDecodeHelper's zip packing can be reversed: a note XML with accented
 * characters goes through EncodeToZIP and back through DecodeToZIP unchanged. Text that is not
 * base64 is refused with a FormatException.
 */
using Client.Common.Helpers;

namespace Client.Tests.Common;

public class EncodeDecodeHelperTests
{
    [Fact]
    public void EncodeToZip_then_DecodeToZip_gives_back_the_text()
    {
        const string xml = "<NFe><infNFe Id=\"NFe351\"><ide><cUF>35</cUF><xNome>Padaria São João</xNome></ide></infNFe></NFe>";

        var packed = EncodeDecodeHelper.EncodeToZIP(xml);

        Assert.NotEqual(xml, packed);
        Assert.Equal(xml, EncodeDecodeHelper.DecodeToZIP(packed));
    }

    [Fact]
    public void DecodeToZip_refuses_text_that_is_not_base64()
    {
        Assert.Throws<FormatException>(() => EncodeDecodeHelper.DecodeToZIP("não é base64"));
    }
}
