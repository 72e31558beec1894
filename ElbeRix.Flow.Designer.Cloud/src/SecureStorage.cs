/*
 * Keeps string values as encrypted files under a folder in local application data, one file per
 * id. SetValue encodes the value as UTF-8 and encrypts it with Windows DPAPI for the current user
 * before writing. GetValue reverses these steps, and HasKey and DeleteKey depend only on whether
 * the file exists. The root folder is created on construction and checked again before each write,
 * in case it was removed in the meantime.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class SecureStorage
    {
        private string GetFilesRootPath()
        {
            return Path.Combine(System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.LocalApplicationData),
                "Elberix Cloud Studio", "Protection");
        }

        public SecureStorage()
        {
            EnsureRootExists();
        }

        private void EnsureRootExists()
        {
            if (!Directory.Exists(GetFilesRootPath()))
            {
                Directory.CreateDirectory(GetFilesRootPath());
            }
        }

        public void SetValue(string id, string value)
        {
            EnsureRootExists();
            var data = Encoding.UTF8.GetBytes(value);
            var cipher = ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
            // WriteAllBytes replaces any existing file, so setting an id again overwrites its old
            // value.
            File.WriteAllBytes(GetPath(id), cipher);
        }

        public void DeleteKey(string id)
        {
            if (HasKey(id))
            {
                File.Delete(GetPath(id));
            }
        }

        public bool HasKey(string id)
        {
            return File.Exists(GetPath(id));
        }

        public string GetValue(string id)
        {
            // Any failure, such as data that cannot be decrypted for this user, yields an empty
            // string instead of an exception.
            try
            {
                if (!HasKey(GetPath(id)))
                {
                    return string.Empty;
                }

                var cipher = File.ReadAllBytes(GetPath(id));
                var data = ProtectedData.Unprotect(cipher, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch
            {
                return string.Empty;
            }
        }

        private string GetPath(string member)
        {
            return Path.Combine(GetFilesRootPath(), member);
        }
    }
}
