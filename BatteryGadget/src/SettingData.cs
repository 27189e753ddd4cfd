/*
 * Public fields hold the display settings. Three of them, HIDE_LIST, HIDDEN_DEVICE_KEYS and
 * DEVICE_ORDER, hold per-device preferences. OrderDevices sorts entries by their saved keys, and
 * GetVisibleDevices builds on it by filtering the sorted entries through the flags and hide lists.
 * UpdateDevicePreferences writes a settings-screen result back into those lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace BatteryGadget
{
    /// <summary>
    /// アプリケーションの設定を集約する<see cref="System.Xml.Serialization"/>クラス
    /// </summary>
    public class SettingData
    {
        /// <summary>
        /// メーターでbluetoothデバイスの接続状態を表示するか
        /// </summary>
        public bool VISIBLE_COLOR_METER = true;

        /// <summary>
        /// 未接続のデバイスを表示するか
        /// </summary>
        public bool VISIBLE_NOCONNECT;

        /// <summary>
        /// 残量ゼロのデバイスを表示するか
        /// </summary>
        public bool VISIBLE_ZERO;

        /// <summary>
        /// デバイス名の重複を除外するか
        /// </summary>
        public bool VISIBLE_UNIQUE;

        /// <summary>
        /// ウィンドウの大きさを自動調整するか
        /// </summary>
        public bool AUTO_SIZE = true;

        /// <summary>
        /// 残量数値で1%単位で表示するか
        /// </summary>
        public bool ADJUST_UP;

        /// <summary>
        /// ウィンドウの背景色をダークテーマにするか
        /// </summary>
        public bool DARK_MODE;

        /// <summary>
        /// ウィンドウに影をつけるか
        /// </summary>
        public bool WINDOW_DWM;

        /// <summary>
        /// 常に最前面にウィンドウを表示するか
        /// </summary>
        public bool TOP_MOST;

        /// <summary>
        /// 個別モードで起動するか
        /// </summary>
        public bool STAND_ALONE_MODE;

        /// <summary>
        /// 非表示にするデバイス名のリスト
        /// </summary>
        public string[] HIDE_LIST = new string[0];

        /// <summary>
        /// 個別の接続先アドレスで非表示にするデバイス
        /// </summary>
        public string[] HIDDEN_DEVICE_KEYS = new string[0];

        /// <summary>
        /// 個別の接続先アドレスで保存した表示順
        /// </summary>
        public string[] DEVICE_ORDER = new string[0];

        /// <summary>
        /// 完全一致で非表示にする。
        /// </summary>
        public bool IsHidden(DeviceDisplayEntry device)
        {
            // A device is hidden if its key was hidden, or if its name matches exactly; a name
            // match hides every device that shares that name.
            return HIDDEN_DEVICE_KEYS.Contains(device.Key) ||
                HIDE_LIST.Contains(device.Info.name);
        }

        /// <summary>
        /// 接続先アドレスごとに、保存した順序に従って並び替える。
        /// </summary>
        public DeviceDisplayEntry[] OrderDevices(BluetoothBatteryInfo[] devices)
        {
            // OrderBy is stable, so unsaved keys get int.MaxValue and keep their input order after
            // saved ones. For example, with DEVICE_ORDER [B,A] and input A,C,B, the result is
            // B,A,C.
            return DeviceDisplayEntry.Create(devices).OrderBy(device =>
            {
                int index = System.Array.IndexOf(DEVICE_ORDER, device.Key);
                return index >= 0 ? index : int.MaxValue;
            }).ToArray();
        }

        /// <summary>
        /// Bluetoothデバイスを更新後の並び順で返す
        /// </summary>
        public DeviceDisplayEntry[] GetVisibleDevices(BluetoothBatteryInfo[] devices)
        {
            var ordered = OrderDevices(devices).Where(device =>
                (VISIBLE_NOCONNECT || device.Info.connected) &&
                (VISIBLE_ZERO || device.Info.level > 0) &&
                !IsHidden(device));
            // GroupBy keeps first-appearance order, so each name keeps its earliest-ordered
            // device.
            return (VISIBLE_UNIQUE ? ordered.GroupBy(device => device.Info.name)
                .Select(group => group.First()) : ordered).ToArray();
        }

        /// <summary>
        /// 設定画面の適用済み結果から、接続先アドレス保存に必要な値だけ更新する
        /// </summary>
        public void UpdateDevicePreferences(DeviceDisplayEntry[] orderedDevices, string[] hiddenKeys)
        {
            var currentKeys = new HashSet<string>(orderedDevices.Select(device => device.Key));
            // Hidden keys for devices absent from this list survive, while current devices take
            // their state only from hiddenKeys.
            HIDDEN_DEVICE_KEYS = HIDDEN_DEVICE_KEYS.Where(key => !currentKeys.Contains(key))
                .Concat(hiddenKeys).Distinct().ToArray();
            var currentNames = new HashSet<string>(orderedDevices.Select(device => device.Info.name));
            // Current devices are dropped from the name list, so their hiding now rests on keys
            // alone.
            HIDE_LIST = HIDE_LIST.Where(name => !currentNames.Contains(name)).ToArray();

            var updatedKeys = new Queue<string>(orderedDevices.Select(device => device.Key));
            var updatedOrder = new List<string>();
            // Saved slots held by current keys are refilled in the new order, and other keys stay
            // put. For example, [X,A,B] with new order B,A,C gives X, B, A, then C is appended to
            // make [X,B,A,C]. Dequeue throws if more current-key slots exist than queued keys.
            foreach (string key in DEVICE_ORDER)
                updatedOrder.Add(currentKeys.Contains(key) ? updatedKeys.Dequeue() : key);
            updatedOrder.AddRange(updatedKeys);
            DEVICE_ORDER = updatedOrder.ToArray();
        }
    }
}
