/*
 * Exposes script-callable cryptographic functions by name. Provide maps each name to a static
 * handler with a shared signature. Each handler checks the argument count and turns script values
 * into bytes, text or numbers. It then fetches the ICryptographyProvider from the call context's
 * runtime options, hands the work to it, and wraps the result as a binary, text, boolean or record
 * value. ParseAesOptions turns the AES options record into an AesOptions object, defaulting to CBC
 * mode and PKCS7 padding. No state is kept between calls.
 */
using System.Security.Cryptography;
using Engine.Scripting2.Runtime.Lib.Cryptography;

namespace Engine.Scripting2.Runtime.Lib;

public static class CryptoModuleProvider
{
    /// <summary>
    /// Names match exactly and case-sensitively, and an unknown name throws
    /// InvalidOperationException here rather than returning null. The provider is not resolved at
    /// this point, so a missing CryptographyProvider only shows up when the returned function is
    /// invoked.
    /// </summary>
    public static Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name)
    {
        return name switch
        {
            "sha256" => (Sha256),
            "sha512" => (Sha512),
            "sha1" => (Sha1),
            "hmacSha256" => (HmacSha256),
            "hmacSha512" => (HmacSha512),
            "generateRandomBytes" => (GenerateRandomBytes),
            "rsaEncrypt" => (RsaEncrypt),
            "rsaDecrypt" => (RsaDecrypt),
            "rsaSignPss" => (RsaSignPss),
            "rsaVerifyPss" => (RsaVerifyPss),
            "generateRsaKeyPair" => (GenerateRsaKeyPair),
            "generateAesKey" => (GenerateAesKey),
            "aesEncrypt" => (AesEncrypt),
            "aesDecrypt" => (AesDecrypt),
            "aesGcmEncrypt" => (AesGcmEncrypt),
            "aesGcmDecrypt" => (AesGcmDecrypt),
            "importRsaPublicKeyFromPem" => (ImportRsaPublicKeyFromPem),
            "importRsaPrivateKeyFromPem" => (ImportRsaPrivateKeyFromPem),
            "exportRsaPublicKeyToPem" => (ExportRsaPublicKeyToPem),
            "exportRsaPrivateKeyToPem" => (ExportRsaPrivateKeyToPem),
            _ => throw new InvalidOperationException($"Unable to provide function '{name}'")
        };
    }

    /// <summary>
    /// A value that cannot be viewed as binary fails with a script-visible FunctionException.
    /// In-memory binaries hand back their byte array as-is. Stream-backed binaries are read fully
    /// into a MemoryStream first, so large inputs are buffered whole before any hashing or
    /// encryption, and both streams are disposed on exit.
    /// </summary>
    private static async ValueTask<byte[]> ExtractBinaryData(Value binaryValue)
    {
        if (!binaryValue.ToBinary().TryGetValue(out var binary))
        {
            throw new FunctionException("Expected binary data");
        }

        if (binary.IsInMemory(out var bytes))
        {
            return bytes;
        }

        using var stream = await binary.Read();
        using var ms = new MemoryStream();
        await stream.CopyToAsync(ms);
        return ms.ToArray();
    }

    private static async ValueTask<Value> Sha256(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // Only a missing first argument is rejected; any extra arguments are ignored, as in the
        // other handlers here.
        if (!args.Any())
        {
            throw new FunctionException("Expected one argument: data");
        }

        // Arguments are converted before the provider is fetched, so a bad argument is reported
        // before a missing-provider configuration error.
        var data = await ExtractBinaryData(args[0]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.Sha256(data);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> Sha512(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (!args.Any())
        {
            throw new FunctionException("Expected one argument: data");
        }

        var data = await ExtractBinaryData(args[0]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.Sha512(data);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> Sha1(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (!args.Any())
        {
            throw new FunctionException("Expected one argument: data");
        }

        var data = await ExtractBinaryData(args[0]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.Sha1(data);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> HmacSha256(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // Arguments are positional: the key comes first and the data second, in the same order the
        // provider call takes them.
        if (args.Count < 2)
        {
            throw new FunctionException("Expected two arguments: key and data");
        }

        var key = await ExtractBinaryData(args[0]);
        var data = await ExtractBinaryData(args[1]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.HmacSha256(key, data);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> HmacSha512(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (args.Count < 2)
        {
            throw new FunctionException("Expected two arguments: key and data");
        }

        var key = await ExtractBinaryData(args[0]);
        var data = await ExtractBinaryData(args[1]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.HmacSha512(key, data);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> GenerateRandomBytes(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (!args.Any())
        {
            throw new FunctionException("Expected one argument: size");
        }

        // Any value that Coerce.ToNumber cannot turn into a number is rejected rather than given a
        // default.
        if (!Coerce.ToNumber(args[0]).TryGetValue(out var size))
        {
            throw new FunctionException("Expected size to be a number");
        }

        // The cast drops any fractional part (16.9 becomes 16), and no range check is made here,
        // so zero or negative sizes reach the provider unchanged.
        var sizeInt = (int)size;
        var provider = GetCryptographyProvider(context);
        var result = await provider.GenerateRandomBytes(sizeInt);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> RsaEncrypt(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (args.Count < 2)
        {
            throw new FunctionException("Expected two arguments: publicKey and data");
        }

        // Keys travel as opaque bytes, and how they are read is left to the provider. The binaries
        // returned by generateRsaKeyPair and the importRsa*FromPem functions are the natural
        // inputs here.
        var publicKey = await ExtractBinaryData(args[0]);
        var data = await ExtractBinaryData(args[1]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.RsaEncrypt(publicKey, data);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> RsaDecrypt(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (args.Count < 2)
        {
            throw new FunctionException("Expected two arguments: privateKey and encryptedData");
        }

        var privateKey = await ExtractBinaryData(args[0]);
        var encryptedData = await ExtractBinaryData(args[1]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.RsaDecrypt(privateKey, encryptedData);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> RsaSignPss(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (args.Count < 2)
        {
            throw new FunctionException("Expected two arguments: privateKey and data");
        }

        var privateKey = await ExtractBinaryData(args[0]);
        var data = await ExtractBinaryData(args[1]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.RsaSignPss(privateKey, data);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> RsaVerifyPss(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // Three arguments are needed because verification takes the original data as well as the
        // signature; extra arguments are ignored.
        if (args.Count < 3)
        {
            throw new FunctionException("Expected three arguments: publicKey, data, and signature");
        }

        var publicKey = await ExtractBinaryData(args[0]);
        var data = await ExtractBinaryData(args[1]);
        var signature = await ExtractBinaryData(args[2]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.RsaVerifyPss(publicKey, data, signature);
        // The provider's verdict comes back as a script boolean, unlike the other handlers, which
        // return binary or text.
        return Value.CreateBoolean(result);
    }

    private static async ValueTask<Value> GenerateRsaKeyPair(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // The argument must be present, yet the 2048 default below is used silently when it does
        // not coerce to a number; for example, passing a record yields a 2048 key size.
        if (!args.Any())
        {
            throw new FunctionException("Expected at least one argument: keySize");
        }

        var keySize = 2048;
        if (Coerce.ToNumber(args[0]).TryGetValue(out var ks))
        {
            keySize = (int)ks;
        }

        var provider = GetCryptographyProvider(context);
        // The pair is returned as a record with binary fields privateKey and publicKey.
        var (privateKey, publicKey) = await provider.GenerateRsaKeyPair(keySize);

        return Value.CreateRecord(new Record(new Dictionary<string, Value>
        {
            { "privateKey", Value.CreateBinary(new InMemoryBinary(privateKey)) },
            { "publicKey", Value.CreateBinary(new InMemoryBinary(publicKey)) }
        }));
    }

    private static async ValueTask<Value> GenerateAesKey(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (!args.Any())
        {
            throw new FunctionException("Expected at least one argument: keySize");
        }

        // As with RSA, the first argument is required, and 256 applies only when that argument is
        // not numeric; numeric values are truncated by the cast.
        var keySize = 256;
        if (Coerce.ToNumber(args[0]).TryGetValue(out var ks))
        {
            keySize = (int)ks;
        }

        var provider = GetCryptographyProvider(context);
        var result = await provider.GenerateAesKey(keySize);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> AesEncrypt(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (args.Count < 2)
        {
            throw new FunctionException("Expected two arguments: data and options");
        }

        var data = await ExtractBinaryData(args[0]);
        // The key is read from options.key rather than from a separate argument, and it is passed
        // to the provider both on its own and inside the options.
        var options = await ParseAesOptions(args[1]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.AesEncrypt(options.Key, data, options);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> AesDecrypt(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (args.Count < 2)
        {
            throw new FunctionException("Expected two arguments: ciphertext and options");
        }

        var ciphertext = await ExtractBinaryData(args[0]);
        var options = await ParseAesOptions(args[1]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.AesDecrypt(options.Key, ciphertext, options);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> AesGcmEncrypt(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // GCM takes a positional key, data and nonce instead of an options record, and the nonce
        // must be supplied by the caller.
        if (args.Count < 3)
        {
            throw new FunctionException("Expected three arguments: key, data, and nonce");
        }

        var key = await ExtractBinaryData(args[0]);
        var data = await ExtractBinaryData(args[1]);
        var nonce = await ExtractBinaryData(args[2]);
        var provider = GetCryptographyProvider(context);
        // The ciphertext and the authentication tag come back as separate record fields.
        // aesGcmDecrypt needs both, plus the same key and nonce.
        var (ciphertext, tag) = await provider.AesGcmEncrypt(key, data, nonce);

        return Value.CreateRecord(new Record(new Dictionary<string, Value>
        {
            { "ciphertext", Value.CreateBinary(new InMemoryBinary(ciphertext)) },
            { "tag", Value.CreateBinary(new InMemoryBinary(tag)) }
        }));
    }

    private static async ValueTask<Value> AesGcmDecrypt(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // The argument order is key, ciphertext, nonce, tag, which is not the order of the record
        // returned by aesGcmEncrypt.
        if (args.Count < 4)
        {
            throw new FunctionException("Expected four arguments: key, ciphertext, nonce, and tag");
        }

        var key = await ExtractBinaryData(args[0]);
        var ciphertext = await ExtractBinaryData(args[1]);
        var nonce = await ExtractBinaryData(args[2]);
        var tag = await ExtractBinaryData(args[3]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.AesGcmDecrypt(key, ciphertext, nonce, tag);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    /// <summary>
    /// Only key is required. Mode defaults to CBC and padding to PKCS7, while keySize and iv stay
    /// null when absent, leaving them to the provider. Example: { key: k, mode: "cfb" } gives Mode
    /// CFB, Padding PKCS7, KeySize null and IV null.
    /// </summary>
    private static async ValueTask<Cryptography.AesOptions> ParseAesOptions(Value optionsValue)
    {
        if (!optionsValue.ToRecord().TryGetValue(out var optionsRecord))
        {
            throw new FunctionException("Expected options to be a record");
        }

        // This error covers only a missing key member; a key that is present but not binary fails
        // later in ExtractBinaryData with "Expected binary data".
        if (!optionsRecord.Member("key").TryGetValue(out var keyValue))
        {
            throw new FunctionException("Expected options.key to be binary data");
        }

        var key = await ExtractBinaryData(keyValue);

        var mode = CipherMode.CBC;
        if (optionsRecord.Member("mode").TryGetValue(out var modeValue))
        {
            // A mode that cannot be coerced to text becomes the empty string, which
            // ParseCipherMode rejects, so a non-text mode fails rather than falling back to CBC.
            var modeText = Coerce.ToText(modeValue).Otherwise("");
            mode = ParseCipherMode(modeText);
        }

        var padding = PaddingMode.PKCS7;
        if (optionsRecord.Member("padding").TryGetValue(out var paddingValue))
        {
            // Padding follows the same rule: a non-text value becomes an empty string and then
            // fails as unsupported.
            var paddingText = Coerce.ToText(paddingValue).Otherwise("");
            padding = ParsePaddingMode(paddingText);
        }

        int? keySize = null;
        if (optionsRecord.Member("keySize").TryGetValue(out var keySizeValue))
        {
            if (!Coerce.ToNumber(keySizeValue).TryGetValue(out var ks))
            {
                throw new FunctionException("Expected options.keySize to be a number");
            }
            // The fractional part is dropped, for example 128.7 becomes 128.
            keySize = (int)ks;
        }

        byte[]? iv = null;
        if (optionsRecord.Member("iv").TryGetValue(out var ivValue))
        {
            iv = await ExtractBinaryData(ivValue);
        }

        return new Cryptography.AesOptions
        {
            Key = key,
            Mode = mode,
            Padding = padding,
            KeySize = keySize,
            IV = iv
        };
    }

    /// <summary>
    /// Matching is case-insensitive through ToUpperInvariant, so "cbc" and "Cbc" both give CBC; any
    /// other name, including ECB, throws.
    /// </summary>
    private static CipherMode ParseCipherMode(string modeText)
    {
        return modeText.ToUpperInvariant() switch
        {
            "CBC" => CipherMode.CBC,
            "CFB" => CipherMode.CFB,
            "OFB" => CipherMode.OFB,
            "CTS" => CipherMode.CTS,
            _ => throw new FunctionException($"Unsupported AES mode '{modeText}'.")
        };
    }

    /// <summary>
    /// Matching is case-insensitive, so "pkcs7" gives PKCS7 and "zeros" gives Zeros; unknown names
    /// throw a FunctionException that shows the original text.
    /// </summary>
    private static PaddingMode ParsePaddingMode(string paddingText)
    {
        return paddingText.ToUpperInvariant() switch
        {
            "NONE" => PaddingMode.None,
            "PKCS7" => PaddingMode.PKCS7,
            "ZEROS" => PaddingMode.Zeros,
            "ANSIX923" => PaddingMode.ANSIX923,
            "ISO10126" => PaddingMode.ISO10126,
            _ => throw new FunctionException($"Unsupported AES padding '{paddingText}'.")
        };
    }

    private static async ValueTask<Value> ImportRsaPublicKeyFromPem(
        IReadOnlyList<Value> args,
        IFunctionCallContext context)
    {
        if (!args.Any())
        {
            throw new FunctionException("Expected one argument: pem");
        }

        // A non-text argument becomes an empty string instead of an error, so the provider
        // receives "" and decides how that fails.
        var pem = Coerce.ToText(args[0]).Otherwise("");
        var provider = GetCryptographyProvider(context);
        var result = await provider.ImportRsaPublicKeyFromPem(pem);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> ImportRsaPrivateKeyFromPem(
        IReadOnlyList<Value> args,
        IFunctionCallContext context)
    {
        if (!args.Any())
        {
            throw new FunctionException("Expected one argument: pem");
        }

        var pem = Coerce.ToText(args[0]).Otherwise("");
        var provider = GetCryptographyProvider(context);
        var result = await provider.ImportRsaPrivateKeyFromPem(pem);
        return Value.CreateBinary(new InMemoryBinary(result));
    }

    private static async ValueTask<Value> ExportRsaPublicKeyToPem(
        IReadOnlyList<Value> args,
        IFunctionCallContext context)
    {
        if (!args.Any())
        {
            throw new FunctionException("Expected one argument: publicKey");
        }

        // The key bytes go in and PEM text comes out, returned as a text value rather than binary.
        var publicKey = await ExtractBinaryData(args[0]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.ExportRsaPublicKeyToPem(publicKey);
        return Value.CreateText(result);
    }

    private static async ValueTask<Value> ExportRsaPrivateKeyToPem(
        IReadOnlyList<Value> args,
        IFunctionCallContext context)
    {
        if (!args.Any())
        {
            throw new FunctionException("Expected one argument: privateKey");
        }

        var privateKey = await ExtractBinaryData(args[0]);
        var provider = GetCryptographyProvider(context);
        var result = await provider.ExportRsaPrivateKeyToPem(privateKey);
        return Value.CreateText(result);
    }

    /// <summary>
    /// The provider is looked up on every call rather than cached, so each invocation uses its own
    /// context's options. An unset provider raises InvalidOperationException, not
    /// FunctionException.
    /// </summary>
    private static ICryptographyProvider GetCryptographyProvider(IFunctionCallContext context)
    {
        // Get the cryptography provider from the runtime options
        var provider = context.Options.CryptographyProvider
            ?? throw new InvalidOperationException("CryptographyProvider is not configured in RuntimeOptions");

        return provider;
    }
}
