/*
 * Manages two current-user registry entries: a port value of 9876 under the ApiServer key path,
 * and a Run entry named after the product that holds this executable's path. Each Set, Exist and
 * Delete method opens its key, acts on it and closes it. No key handle is kept between calls, so
 * the methods can be called in any order.
 */
using Microsoft.Win32;
using System.Windows.Forms;

namespace BatteryGadget
{
    class Regedit
    {
        public static void SetReg()
        {
            // Windows Registry レジストリ
            RegistryKey key = Registry.CurrentUser.CreateSubKey(
                @"SOFTWARE\Luculent Systems\Bluetooth Battery Monitor\ApiServer");

            // サーバー起動ポート番号
            key.SetValue("port", 9876);

            key.Close();
        }
        public static bool ExistReg()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(
                @"SOFTWARE\Luculent Systems\Bluetooth Battery Monitor\ApiServer");

            // OpenSubKey returns null when the key is absent, so a missing key reads as not set.
            if (key is null) return false;

            // The key counts as set only when its port value exists.
            bool result = key.GetValue("port") != null;
            key.Close();
            return result;
        }
        public static void DeleteReg()
        {
            // Removes the whole ApiServer key, with every value and subkey under it.
            Registry.CurrentUser.DeleteSubKeyTree(
                @"SOFTWARE\Luculent Systems\Bluetooth Battery Monitor\ApiServer");
        }
        /// <summary>
        /// The Run key is opened writable because SetValue needs write access.
        /// </summary>
        public static void SetStartup()
        {
            // 自動起動
            RegistryKey keyRun = Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Run", true);

            // 値を書き込む
            keyRun.SetValue(Application.ProductName, Application.ExecutablePath);
            keyRun.Close();
        }
        public static bool ExistStartup()
        {
            // 自動起動
            RegistryKey keyRun = Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Run");

            // The entry's name is Application.ProductName, so a build with another product name
            // looks for a different entry.
            bool result = keyRun.GetValue(Application.ProductName) != null;
            keyRun.Close();
            return result;
        }
        public static void DeleteStartup()
        {
            // 自動起動
            RegistryKey keyRun = Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Run", true);

            // 値を削除
            keyRun.DeleteValue(Application.ProductName);
            keyRun.Close();
        }
    }
}
