// Stand-in for ABP's Volo.Abp.Security: AES string encryption with a key derived from the host's pass phrase.
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Security.Encryption;

public interface IStringEncryptionService
{
    string Encrypt(string plainText);

    string Decrypt(string cipherText);
}

/// <summary>
/// Host part: the pass phrase the key is derived from, configured by the host.
/// </summary>
public class AbpStringEncryptionOptions
{
    public string DefaultPassPhrase { get; set; }
}

/// <summary>
/// The output is Base64 of a random IV followed by the AES-CBC cipher text.
/// </summary>
public class StringEncryptionService(IOptions<AbpStringEncryptionOptions> options) : IStringEncryptionService, ISingletonDependency
{
    private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Volo.Abp.Stubs");

    public string Encrypt(string plainText)
    {
        using var aes = CreateAes();
        aes.GenerateIV();
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
        return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
    }

    public string Decrypt(string cipherText)
    {
        var bytes = Convert.FromBase64String(cipherText);
        using var aes = CreateAes();
        return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16)));
    }

    private Aes CreateAes()
    {
        var passPhrase = Check.NotNullOrEmpty(options.Value.DefaultPassPhrase, nameof(AbpStringEncryptionOptions.DefaultPassPhrase));
        var aes = Aes.Create();
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(passPhrase, Salt, 10000, HashAlgorithmName.SHA256, 32);
        return aes;
    }
}
