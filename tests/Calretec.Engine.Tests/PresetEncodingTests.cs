using System;
using System.Text;
using Calretec.Engine.Models;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The preset file encoding: what Settings.Save writes is what CryptHelper reads back.
/// </summary>
public class PresetEncodingTests
{
    [Fact]
    public void PresetWrittenWithoutAUsableKeyIsReadBackAsPlainText()
    {
        // This build ships no tier key, so Settings.Save writes the marked-up JSON as UTF-8.
        const string saved = "{<Ln>  <Qt>Strength<Qt>: 1.0<Ln>}";

        var type = CryptHelper.TryDecryptString(Encoding.UTF8.GetBytes(saved), out var text);

        Assert.Equal(CryptionType.None, type);
        Assert.Equal(saved, text);
    }

    [Fact]
    public void PresetEncryptedWithAKeyIsReadBackWithThatKeyOnly()
    {
        var key = Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
        var other = Convert.ToBase64String(new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 });
        Assert.True(CryptHelper.IsUsableKey(key));

        var bytes = CryptHelper.Encryption("{<Qt>Version<Qt>: <Qt>0.142.0.0<Qt>}", key);

        Assert.True(CryptHelper.TryDecryptionString(bytes, key, out var text));
        Assert.Equal("{<Qt>Version<Qt>: <Qt>0.142.0.0<Qt>}", text);
        // Another tier's key never yields the preset text.
        Assert.False(CryptHelper.TryDecryptionString(bytes, other, out var wrong) && wrong == text);
    }
}
