// Stand-in for the PKCS#1 and PEM key import/export members of RSA in .NET Core 3.0+/.NET 5+,
// which net48 lacks: the DER and PEM forms are read and written with BouncyCastle and carried
// into the framework's RSA through RSAParameters.
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using BcPemObject = Org.BouncyCastle.Utilities.IO.Pem.PemObject;
using BcPemWriter = Org.BouncyCastle.Utilities.IO.Pem.PemWriter;
using OpenSslPemReader = Org.BouncyCastle.OpenSsl.PemReader;

namespace System.Security.Cryptography;

/// <summary>
/// Extension methods on the framework's RSA that move keys through BouncyCastle's PKCS#1 structures
/// and PEM reader and writer, converting to and from RSAParameters with DotNetUtilities.
/// </summary>
internal static class RsaPolyfills
{
    public static void ImportRSAPrivateKey(this RSA rsa, byte[] source, out int bytesRead)
    {
        // The source is read as one DER RSAPrivateKey structure; bytesRead is set to the whole
        // array length rather than counted from the parse.
        var key = RsaPrivateKeyStructure.GetInstance(source);
        rsa.ImportParameters(DotNetUtilities.ToRSAParameters(new RsaPrivateCrtKeyParameters(
            key.Modulus, key.PublicExponent, key.PrivateExponent, key.Prime1, key.Prime2,
            key.Exponent1, key.Exponent2, key.Coefficient)));
        bytesRead = source.Length;
    }

    public static void ImportRSAPublicKey(this RSA rsa, byte[] source, out int bytesRead)
    {
        var key = RsaPublicKeyStructure.GetInstance(source);
        rsa.ImportParameters(DotNetUtilities.ToRSAParameters(new RsaKeyParameters(false, key.Modulus, key.PublicExponent)));
        bytesRead = source.Length;
    }

    public static byte[] ExportRSAPrivateKey(this RSA rsa)
    {
        // ExportParameters(true) includes the private fields, and GetRsaKeyPair builds the private
        // half with its CRT values, which the cast relies on.
        var key = (RsaPrivateCrtKeyParameters)DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private;
        // Arguments follow the PKCS#1 field order: modulus, public exponent, private exponent, the
        // two primes, their exponents, then the coefficient.
        return new RsaPrivateKeyStructure(key.Modulus, key.PublicExponent, key.Exponent, key.P, key.Q,
            key.DP, key.DQ, key.QInv).GetEncoded();
    }

    public static byte[] ExportRSAPublicKey(this RSA rsa)
    {
        var key = DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false));
        return new RsaPublicKeyStructure(key.Modulus, key.Exponent).GetEncoded();
    }

    /// <summary>
    /// Takes the first RSA key in the PEM text: a PKCS#1 or PKCS#8 private key, or a public key.
    /// </summary>
    public static void ImportFromPem(this RSA rsa, string input)
    {
        using var reader = new IO.StringReader(input);
        // Only the first PEM object is read. A PKCS#1 private key comes back as a key pair, while
        // PKCS#8 and public keys come back as a single key parameter.
        var pem = new OpenSslPemReader(reader).ReadObject();
        var key = pem switch
        {
            AsymmetricCipherKeyPair pair => pair.Private,
            AsymmetricKeyParameter single => single,
            _ => throw new ArgumentException("No RSA key was found in the PEM text.", nameof(input)),
        };
        // The private-key arm must come first because RsaPrivateCrtKeyParameters derives from
        // RsaKeyParameters; with the arms swapped, a private key would go through the public-key
        // conversion.
        rsa.ImportParameters(key switch
        {
            RsaPrivateCrtKeyParameters privateKey => DotNetUtilities.ToRSAParameters(privateKey),
            RsaKeyParameters publicKey => DotNetUtilities.ToRSAParameters(publicKey),
            _ => throw new ArgumentException("The PEM key is not an RSA key.", nameof(input)),
        });
    }

    /// <summary>
    /// The label marks the PKCS#1 public key form, not the SubjectPublicKeyInfo form labelled
    /// PUBLIC KEY.
    /// </summary>
    public static string ExportRSAPublicKeyPem(this RSA rsa) => ToPem("RSA PUBLIC KEY", rsa.ExportRSAPublicKey());

    public static string ExportRSAPrivateKeyPem(this RSA rsa) => ToPem("RSA PRIVATE KEY", rsa.ExportRSAPrivateKey());

    private static string ToPem(string label, byte[] der)
    {
        using var writer = new IO.StringWriter();
        new BcPemWriter(writer).WriteObject(new BcPemObject(label, der));
        // TrimEnd drops the line break the PEM writer puts after the end line.
        return writer.ToString().TrimEnd();
    }
}
