/*
 * Encrypts and decrypts strings with Rijndael, turning UTF-8 text into Base64 ciphertext and back.
 * The constructor derives both the key and the IV from the password bytes and builds an encryptor
 * and a decryptor once. Encode and Decode rebuild either one when the previous transform could not
 * be reused. The static helpers build a fresh instance per call, so code that encrypts many
 * strings can keep one instance instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Security
{

    /// <summary>
    /// AES暗号化を行うクラス
    /// </summary>
    public class AesCrypt
    {
        private ICryptoTransform _encoder;
        private ICryptoTransform _decoder;
        private RijndaelManaged _rijndael;
        private byte[] _key;
        private byte[] _iv;


        /// <summary>
        /// クラスの初期化
        /// </summary>
        /// <param name="password">パスワード</param>
        public AesCrypt(string password)
        {
            var passwordBytes = Encoding.UTF8.GetBytes(password);
            this._rijndael = new RijndaelManaged();
            // The key and IV take the sizes of a freshly created RijndaelManaged, and both are
            // filled from the same password bytes.
            this._key = ResizeBytesArray(passwordBytes, this._rijndael.Key.Length);
            this._iv = ResizeBytesArray(passwordBytes, this._rijndael.IV.Length);
            this._encoder = this._rijndael.CreateEncryptor(_key, _iv);
            this._decoder = this._rijndael.CreateDecryptor(_key, _iv);
        }


        /// <summary>
        /// 暗号にする
        /// </summary>
        /// <param name="clearText">暗号にしたい文字列</param>
        /// <param name="password">パスワード</param>
        /// <returns>暗号にした文字列</returns>
        public static string Encode(string clearText, string password)
        {
            var crypt = new AesCrypt(password);
            return crypt.Encode(clearText);
        }


        /// <summary>
        /// 暗号を解く
        /// </summary>
        /// <param name="codingText">暗号化された文字列</param>
        /// <param name="password">パスワード</param>
        /// <returns>暗号を解いた文字列</returns>
        public static string Decode(string codingText, string password)
        {
            var crypt = new AesCrypt(password);
            return crypt.Decode(codingText);
        }


        /// <summary>
        /// Byteの配列を新たに作られる配列のサイズでリサイズし、返す
        /// </summary>
        /// <param name="value">Byteの配列</param>
        /// <param name="newSize">新たにBytteの配列が取るサイズ</param>
        /// <returns>リサイズされたBytteの配列</returns>
        private static byte[] ResizeBytesArray(byte[] value, int newSize)
        {
            var result = new byte[newSize];
            // Bytes wrap around by index modulo the new size, so later bytes overwrite earlier
            // ones. A 20-byte password in a 16-byte array puts bytes 16 to 19 over bytes 0 to 3,
            // while a 3-byte password fills the first 3 slots and leaves the rest zero.
            foreach (var i in Enumerable.Range(0, value.Length))
            {
                result[i % newSize] = value[i];
            }
            return result;
        }

        /// <summary>
        /// Recreates whichever transform was disposed after a non-reusable use; Encode and Decode
        /// do the same on demand, so calling this is optional.
        /// </summary>
        public void Setup()
        {
            if (_encoder == null)
            {
                _encoder = this._rijndael.CreateEncryptor(_key, _iv);
            }

            if (_decoder == null)
            {
                _decoder = this._rijndael.CreateDecryptor(_key, _iv);
            }
        }

        /// <summary>
        /// 暗号にする
        /// </summary>
        /// <param name="clearText">暗号にしたい文字列</param>
        /// <returns>暗号にした文字列</returns>
        public string Encode(string clearText)
        {
            // Empty text returns empty without encryption, so it round-trips through Decode; null
            // is not caught here and fails in the UTF-8 encoding.
            if (clearText == string.Empty) return string.Empty;

            if (_encoder == null)
            {
                _encoder = this._rijndael.CreateEncryptor(_key, _iv);
            }

            var codingBytes = Encoding.UTF8.GetBytes(clearText);
            var encryptBytes = _encoder.TransformFinalBlock(codingBytes, 0, codingBytes.Length);

            // A transform that cannot be reused is disposed and nulled, so the next call builds a
            // new one from the stored key and IV.
            if (!_encoder.CanReuseTransform)
            {
                _encoder.Dispose();
                _encoder = null;
            }

            return Convert.ToBase64String(encryptBytes);
        }


        /// <summary>
        /// 暗号を解く
        /// </summary>
        /// <param name="codingText">暗号にされた文字列</param>
        /// <returns>暗号が解けた文字列</returns>
        public string Decode(string codingText)
        {
            if (codingText == string.Empty) return string.Empty;

            if (_decoder == null)
            {
                _decoder = this._rijndael.CreateDecryptor(_key, _iv);
            }

            // Input that is not valid Base64 throws here, before any decryption.
            var encryptBytes = Convert.FromBase64String(codingText);
            var clearBytes = _decoder.TransformFinalBlock(encryptBytes, 0, encryptBytes.Length);

            if (!_decoder.CanReuseTransform)
            {
                _decoder.Dispose();
                _decoder = null;
            }

            return Encoding.UTF8.GetString(clearBytes);
        }

    }

}
