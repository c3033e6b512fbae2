/*
 * Decrypts a stored password with AES in CBC mode and PKCS7 padding. The key is read once from the
 * application settings, and the IV is supplied by the caller as text. decodePassword is the entry
 * point: it calls Decrypt and turns any failure into an empty string. Encrypt is the inverse and
 * produces Base64 text.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace myEncrypter
{
    internal class myAes256CbcEncrypter
    {
        // The key is a setting of the installation (App.config), not of the program.
        private static readonly string str_AES_Key_256 = ConfigurationManager.AppSettings["linkParameterKey"];
        #region "パスワードの複合化  decodePassword(strEncoded)"
        /// <summary>
        /// パスワードの複合化
        /// </summary>
        /// <param name="strEncoded">암호화된 비밀번호 /  暗号化されたパスワード</param>
        /// <returns></returns>
        public static string decodePassword(string strEncoded, string strInvitation)
        {
            string encryptionKey = str_AES_Key_256;
            string iv = strInvitation;
            string strDecrypted;

            strDecrypted = "";

            // Any exception from Decrypt is caught, so the caller gets an empty string instead.
            // Causes include bad Base64, an invalid key length and wrong padding.
            try
            {
                strDecrypted = Decrypt(strEncoded, iv, encryptionKey);
                // An empty char array makes TrimEnd remove trailing white space, so "abc \r\n"
                // becomes "abc".
                strDecrypted = strDecrypted.TrimEnd(Array.Empty<char>());


            }
            catch (Exception ex)
            {
            }


            return strDecrypted;

        }
        #endregion

        #region "AES 256 암호화 블록암호 (CBC Block PKCS7) / AES 256 暗号化　(CBC Block PKCS7)"
        public static string Encrypt(string text, string iv, string key)
        {
            using (var rm = new RijndaelManaged())
            {
                //blocksize : AES는 128bit(16byte) 블록 암호화 알고리즘
                rm.BlockSize = 128;
                //keysize : key의 길이 설정 32byte key니까 256bit key 사용
                rm.KeySize = 256;
                //Cipher block chaining 방식으로 암호화를 진행
                rm.Mode = CipherMode.CBC;
                //기본 값 : PKCS7
                rm.Padding = PaddingMode.PKCS7;
                //iv와 encryptionKey 설정
                rm.IV = Encoding.UTF8.GetBytes(iv);
                // The UTF-8 bytes are used as they are. An IV that is not exactly 16 bytes, or a
                // key that is not 16, 24 or 32 bytes, throws on assignment.
                rm.Key = Encoding.UTF8.GetBytes(key);

                //Create encryptor 생성
                ICryptoTransform encryptor = rm.CreateEncryptor(rm.Key, rm.IV);

                byte[] cipher;

                //AES 암호화
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter sw = new StreamWriter(cs))
                        {
                            sw.Write(text);
                        }

                        // Disposing the writer closes the CryptoStream, which writes the final
                        // padded block. Only after that does ms hold the whole ciphertext, and
                        // ToArray still works on the closed MemoryStream.
                        cipher = ms.ToArray();
                    }
                }

                return Convert.ToBase64String(cipher);

            }
        }

        /// <summary>
        /// AES 256 復号化(CBC Block PKCS7)
        /// </summary>
        /// <param name="cipher">暗号文(base64 encoding 완료 된것)</param>
        /// <param name="iv">初期化ベクトル(16문자)</param>
        /// <param name="key">鍵(32文字)</param>
        /// <returns></returns>
        public static string Decrypt(string cipher, string iv, string key)
        {
            using (var rm = new RijndaelManaged())
            {
                rm.BlockSize = 128;
                rm.KeySize = 256;
                rm.Mode = CipherMode.CBC;
                rm.Padding = PaddingMode.PKCS7;

                // The IV is copied into a zeroed 16-byte array. A 10-byte IV gets six trailing
                // zero bytes, while an IV over 16 bytes throws IndexOutOfRangeException in the
                // loop.
                byte[] ivByte = new byte[16];
                byte[] strIv = Encoding.UTF8.GetBytes(iv);
                for (int i = 0; i < strIv.Length; i++)
                {
                    ivByte[i] = strIv[i];
                }

                rm.IV = ivByte;
                rm.Key = Encoding.UTF8.GetBytes(key);

                ICryptoTransform decryptor = rm.CreateDecryptor(rm.Key, rm.IV);
                var strResult = string.Empty;

                // The cipher must be Base64, as Encrypt produces. The decryptor removes the PKCS7
                // padding before the reader decodes the text.
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(cipher)))
                {
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader sr = new StreamReader(cs))
                        {
                            strResult = sr.ReadToEnd();
                        }
                    }
                }

                return strResult;
            }
        }
        #endregion
    }
}
