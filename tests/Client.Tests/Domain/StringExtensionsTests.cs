/*
 * Checks that the MidaZa.Domain zip extensions round-trip and work with EncodeDecodeHelper in both
 * directions, so text packed on either side unpacks on the other. The base64 extensions round-trip
 * too.
 */
using Client.Common.Helpers;
using MidaZa.Domain.Extensions;

namespace Client.Tests.Domain;

public class StringExtensionsTests
{
    [Fact]
    public void Zip_and_base64_extensions_round_trip_and_read_what_the_client_helper_packs()
    {
        const string json = "{\"xNome\":\"Padaria São João\",\"vNF\":12.50}";

        Assert.Equal(json, json.EncodeToZIP().DecodeToZIP());
        Assert.Equal(json, EncodeDecodeHelper.EncodeToZIP(json).DecodeToZIP());
        Assert.Equal(json, EncodeDecodeHelper.DecodeToZIP(json.EncodeToZIP()));
        Assert.Equal(json, json.ToBase64Encode().ToBase64Decode());
    }
}
