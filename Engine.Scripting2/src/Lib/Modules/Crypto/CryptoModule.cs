/*
 * Defines the Crypto module entirely in script: record and string-union types first, then private
 * bindings obtained with provide, each under a string key naming its function and a declared
 * function type, then one public function per binding. Every public function forwards its
 * arguments in the same order to the underscore binding with the matching name and returns that
 * result unchanged, so the work is whatever provide yields for each key. Apart from the types, the
 * script's own logic is limited to default parameter values on the two key-generation functions.
 */
using System.Linq;
using System.Security.Cryptography;

namespace Engine.Scripting2.Lib.Modules.Crypto;

/// <summary>
/// The context given to the constructor goes straight to the InLanguageModule base; this class adds
/// only the module name and the script text through the two overrides. Changing a provide key or
/// its declared type in the script changes what the script expects under that key, so such edits
/// must be matched wherever those keys are supplied.
/// </summary>
public class CryptoModule(ModuleContext moduleContext) : InLanguageModule(moduleContext)
{
    /// <summary>
    /// Module name kept apart from the script text; no type or function inside Source carries it as
    /// a prefix, so renaming it needs no edits to the script.
    /// </summary>
    protected override string Name => "Crypto";

    /// <summary>
    /// Raw string literal, so its content is dedented to the column of the closing quotes. KeyPair
    /// and AesGcmEncrypted are declared ahead of the bindings that return them, and AesOptions
    /// ahead of aesEncrypt and aesDecrypt, which pass the caller's record through untouched, so the
    /// mode and padding defaults named in its field docs are not filled in by the script.
    /// aesGcmDecrypt takes ciphertext and tag as separate arguments, so a stored AesGcmEncrypted
    /// result is split into its two fields and passed with the key and nonce used to encrypt. Keys
    /// travel as binary, and the PEM functions convert them to and from text.
    /// </summary>
    protected override string Source =>
        """


        /** Represents a key pair for asymmetric cryptography. */
        type KeyPair = { privateKey: binary, publicKey: binary }

        /** Represents AES-GCM encrypted data with authentication tag. */
        type AesGcmEncrypted = { ciphertext: binary, tag: binary }

        /** AES cipher modes. */
        type AesCipherMode = 'CBC' | 'CFB' | 'OFB' | 'CTS'

        /** AES padding modes. */
        type AesPaddingMode = 'None' | 'PKCS7' | 'Zeros' | 'ANSIX923' | 'ISO10126'

        /** Options for AES encryption/decryption. */
        type AesOptions = {
            /** AES key bytes used for encryption/decryption. No default; must be provided. */
            key: binary,
            /** AES cipher mode. Defaults to 'CBC'. */
            optional mode: AesCipherMode,
            /** AES padding mode. Defaults to 'PKCS7'. */
            optional padding: AesPaddingMode,
            /** Initialization vector used for encryption/decryption. No default; must be provided. */
            iv: binary,
            /** AES key size in bits. Optional; when omitted, runtime uses the provided key as-is. */
            optional keySize: number
        }

        private let _sha256 = provide<binary -> binary>('sha256');
        private let _sha512 = provide<binary -> binary>('sha512');
        private let _sha1 = provide<binary -> binary>('sha1');
        private let _hmacSha256 = provide<(binary, binary) -> binary>('hmacSha256');
        private let _hmacSha512 = provide<(binary, binary) -> binary>('hmacSha512');
        private let _generateRandomBytes = provide<number -> binary>('generateRandomBytes');
        private let _rsaEncrypt = provide<(binary, binary) -> binary>('rsaEncrypt');
        private let _rsaDecrypt = provide<(binary, binary) -> binary>('rsaDecrypt');
        private let _rsaSignPss = provide<(binary, binary) -> binary>('rsaSignPss');
        private let _rsaVerifyPss = provide<(binary, binary, binary) -> boolean>('rsaVerifyPss');
        private let _generateRsaKeyPair = provide<number -> KeyPair>('generateRsaKeyPair');
        private let _generateAesKey = provide<number -> binary>('generateAesKey');
        private let _aesEncrypt = provide<(binary, AesOptions) -> binary>('aesEncrypt');
        private let _aesDecrypt = provide<(binary, AesOptions) -> binary>('aesDecrypt');
        private let _aesGcmEncrypt = provide<(binary, binary, binary) -> AesGcmEncrypted>('aesGcmEncrypt');
        private let _aesGcmDecrypt = provide<(binary, binary, binary, binary) -> binary>('aesGcmDecrypt');
        private let _importRsaPublicKeyFromPem = provide<text -> binary>('importRsaPublicKeyFromPem');
        private let _importRsaPrivateKeyFromPem = provide<text -> binary>('importRsaPrivateKeyFromPem');
        private let _exportRsaPublicKeyToPem = provide<binary -> text>('exportRsaPublicKeyToPem');
        private let _exportRsaPrivateKeyToPem = provide<binary -> text>('exportRsaPrivateKeyToPem');

        /** Computes the SHA-256 hash of the input data. */
        function sha256(data: binary): binary {
            return _sha256(data);
        }

        /** Computes the SHA-512 hash of the input data. */
        function sha512(data: binary): binary {
            return _sha512(data);
        }

        /** Computes the SHA-1 hash of the input data. SHA-1 is considered weak. */
        function sha1(data: binary): binary {
            return _sha1(data);
        }

        /** Computes the HMAC-SHA256 hash of the input data using the provided key. */
        function hmacSha256(key: binary, data: binary): binary {
            return _hmacSha256(key, data);
        }

        /** Computes the HMAC-SHA512 hash of the input data using the provided key. */
        function hmacSha512(key: binary, data: binary): binary {
            return _hmacSha512(key, data);
        }

        /** Generates cryptographically secure random bytes. */
        function generateRandomBytes(size: number): binary {
            return _generateRandomBytes(size);
        }

        /** Encrypts data using RSA-OAEP with SHA-256 padding. */
        function rsaEncrypt(publicKey: binary, data: binary): binary {
            return _rsaEncrypt(publicKey, data);
        }

        /** Decrypts data using RSA-OAEP with SHA-256 padding. */
        function rsaDecrypt(privateKey: binary, encryptedData: binary): binary {
            return _rsaDecrypt(privateKey, encryptedData);
        }

        /** Signs data using RSA-PSS with SHA-256. */
        function rsaSignPss(privateKey: binary, data: binary): binary {
            return _rsaSignPss(privateKey, data);
        }

        /** Verifies an RSA-PSS signature with SHA-256. */
        function rsaVerifyPss(publicKey: binary, data: binary, signature: binary): boolean {
            return _rsaVerifyPss(publicKey, data, signature);
        }

        /** Generates a new RSA key pair with the specified key size (default is 2048 bits). */
        function generateRsaKeyPair(keySize: number = 2048): KeyPair {
            return _generateRsaKeyPair(keySize);
        }

        /** Generates a new AES key with the specified key size (default is 256 bits). */
        function generateAesKey(keySize: number = 256): binary {
            return _generateAesKey(keySize);
        }

        /** Encrypts data using AES with configurable mode, padding, IV, and key size. */
        function aesEncrypt(data: binary, options: AesOptions): binary {
            return _aesEncrypt(data, options);
        }

        /** Decrypts data using AES with configurable mode, padding, IV, and key size. */
        function aesDecrypt(ciphertext: binary, options: AesOptions): binary {
            return _aesDecrypt(ciphertext, options);
        }

        /** Encrypts data using AES-GCM. The nonce must be 12 bytes. */
        function aesGcmEncrypt(key: binary, data: binary, nonce: binary): AesGcmEncrypted {
            return _aesGcmEncrypt(key, data, nonce);
        }

        /** Decrypts data using AES-GCM. The nonce must be 12 bytes. */
        function aesGcmDecrypt(key: binary, ciphertext: binary, nonce: binary, tag: binary): binary {
            return _aesGcmDecrypt(key, ciphertext, nonce, tag);
        }

        /** Imports an RSA public key from PEM format. */
        function importRsaPublicKeyFromPem(pem: text): binary {
            return _importRsaPublicKeyFromPem(pem);
        }

        /** Imports an RSA private key from PEM format. */
        function importRsaPrivateKeyFromPem(pem: text): binary {
            return _importRsaPrivateKeyFromPem(pem);
        }

        /** Exports an RSA public key to PEM format. */
        function exportRsaPublicKeyToPem(publicKey: binary): text {
            return _exportRsaPublicKeyToPem(publicKey);
        }

        /** Exports an RSA private key to PEM format. */
        function exportRsaPrivateKeyToPem(privateKey: binary): text {
            return _exportRsaPrivateKeyToPem(privateKey);
        }
        """;
}
