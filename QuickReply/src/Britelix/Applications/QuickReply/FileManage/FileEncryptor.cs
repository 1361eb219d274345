/*
 * Encrypts and decrypts whole files with Rijndael using a 256-bit key, a 128-bit block and PKCS7
 * padding. The key and IV both come from a password through Rfc2898DeriveBytes with a fixed
 * class-level salt. Both static methods stream 4096-byte chunks through a CryptoStream into an
 * output file that is created or overwritten. Derivation is deterministic, so DecryptFile can
 * reverse EncryptFile.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Britelix.Applications.QuickReply.FileManage
{
    public class FileEncryptor
    {
        /// <summary>
        /// Both methods share this salt, so changing it stops earlier files from decrypting with
        /// the same password.
        /// </summary>
        private static readonly byte[] salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static void EncryptFile(string inputFile, string outputFile, string password)
        {
            using (FileStream fsInput = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
            using (FileStream fsEncrypt = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                RijndaelManaged rm = new RijndaelManaged();
                rm.KeySize = 256;
                rm.BlockSize = 128;
                rm.Padding = PaddingMode.PKCS7;

                //创建密钥转换器
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt);

                //设置加密参数
                rm.Key = key.GetBytes(rm.KeySize / 8);
                // These 16 bytes come from the same derived stream right after the 32 key bytes,
                // so DecryptFile must request the key and then the IV in this order.
                rm.IV = key.GetBytes(rm.BlockSize / 8);
                //设置加密流
                CryptoStream cs = new CryptoStream(fsEncrypt, rm.CreateEncryptor(), CryptoStreamMode.Write);

                //进行加密
                byte[] buffer = new byte[4096];
                int bytesRead;
                while ((bytesRead = fsInput.Read(buffer, 0, buffer.Length)) > 0)
                {
                    cs.Write(buffer, 0, bytesRead);
                }
                // Writes the final padded block, so a 4100-byte input becomes 4112 bytes and a
                // 4096-byte input gains a full padding block to reach 4112.
                cs.FlushFinalBlock();
                cs.Close();
            }
        }

        public static void DecryptFile(string inputFile, string outputFile, string password)
        {
            using (FileStream fsInput = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
            using (FileStream fsDecrypt = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                RijndaelManaged rm = new RijndaelManaged();
                rm.KeySize = 256;
                rm.BlockSize = 128;
                rm.Padding = PaddingMode.PKCS7;

                //创建密钥转换器
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt);

                //设置解密参数
                rm.Key = key.GetBytes(rm.KeySize / 8);
                rm.IV = key.GetBytes(rm.BlockSize / 8);

                //创建解密流
                CryptoStream cs = new CryptoStream(fsDecrypt, rm.CreateDecryptor(), CryptoStreamMode.Write);

                //进行解密
                byte[] buffer = new byte[4096];
                int bytesRead;
                while ((bytesRead = fsInput.Read(buffer, 0, buffer.Length)) > 0)
                {
                    cs.Write(buffer, 0, bytesRead);
                }
                // Padding is checked here, so a wrong password or damaged input usually fails at
                // this point with a CryptographicException.
                cs.FlushFinalBlock();
                cs.Close();
            }
        }
    }
}
