/*
 * Turns a read-only text box into a capture field for a pad button combination. Entering or
 * clicking the box starts a background poll that records the buttons pressed. Escape restores the
 * combination held before the capture, Back or Delete clears it, and leaving the box stops the
 * capture. The captured value is a PadConfigPadState that callers set and read, and UpdateText
 * shows it as text such as LT + BT2.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Norletix.Tools.JoyPad
{
    public class PadConfigTextBox : TextBox
    {
        private const int MAX_BUTTON = 16;
        /// <summary>
        /// One pad object is reused for every poll, and PadConfigPadState.SetPadState switches its
        /// id on each read.
        /// </summary>
        private JoyPad pad = new JoyPad(0);
        private PadConfigPadState state = new PadConfigPadState();
        /// <summary>
        /// Holds the value from before the current capture. This class only ever replaces state
        /// with new objects and never changes one in place, so keeping the reference is enough.
        /// </summary>
        private PadConfigPadState state_backup = new PadConfigPadState();
        private bool running = false;
        // Counts the starts, so a poll loop left from an earlier start sees that it is stale.
        private int session = 0;
        private int checkCount = 0;
        public PadConfigTextBox() : base()
        {
            this.Enter += padConfigTextBox_Enter;
            this.Leave += padConfigTextBox_Leave;
            this.Click += padConfigTextBox_Click;
            this.KeyUp += padConfigTextBox_KeyUp;

            pad.Init();
            // ReadOnly keeps typed characters out of the text, while key events still reach KeyUp.
            ReadOnly = true;
        }

        public void SetPadState(PadConfigPadState s)
        {
            state = s;
        }
        public PadConfigPadState GetPadState()
        {
            return state;
        }

        private void padConfigTextBox_Enter(object sender, EventArgs e)
        {
            Start();
        }
        private void padConfigTextBox_Leave(object sender, EventArgs e)
        {
            Stop();
        }

        private void padConfigTextBox_Click(object sender, EventArgs e)
        {
            Start();
        }
        private void padConfigTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (running && e.KeyCode == Keys.Escape)
            {
                // 実行途中でエスケープを押したら
                // 入力待ちを終了して、最終入力状態に戻す
                Stop();
                state = state_backup;
                UpdateText(state);
            }
            // Stop above clears running, so after Escape this block does not run.
            if (running)
            {
                // delキー、デリートキーで
                if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
                {
                    // 設定を0にする
                    Stop();
                    // Stop has just restored the backup if state was empty, so this assignment is
                    // what leaves the value cleared. The text then shows the no-setting label.
                    state = new PadConfigPadState();
                    UpdateText(state);
                }
            }
        }
        /// <summary>
        /// Polls every 100 ms on the thread pool until Stop clears running or a new Start begins.
        /// The first phase waits until nothing is pressed, so buttons still held on entry are not
        /// captured. After that, each differing reading replaces state on the UI thread, unless
        /// the capture has ended meanwhile. More than 10 equal non-empty readings in a row send
        /// Tab, which moves focus away so that Leave calls Stop.
        /// </summary>
        private void Start()
        {
            if (running)
            {
                return;
            }
            BackColor = Color.Yellow;
            checkCount = 0;
            // 開始ボタンのバックアップ
            state_backup = state;
            running = true;
            bool first = true;
            int id = ++session;
            // The loop and the UI-thread callbacks both check this, so a Stop or a newer Start
            // ends this capture even if a callback is already queued.
            Func<bool> current = () => running && id == session;

            // 入力監視スレッド
            Task.Run(async () => {

                while (current())
                {
                    // 今のパッドのボタン設定状態を取る
                    var tmp = new PadConfigPadState();
                    // A fresh object is needed each time because SetPadState ORs into its fields.
                    tmp.SetPadState(pad);

                    if (first)
                    {
                        if (!tmp.IsInitialState())
                        {
                            // continue skips the delay at the bottom of the loop, so this phase
                            // polls without pausing until every button is released.
                            continue;
                        }
                        // かつボタン状態が初期値なら2回目の初期値取得に進む
                        first = false;
                    }
                    // ２回目以降で、
                    else if (!state.IsInitialState() && tmp.Equals(state))
                    {
                        // 違うボタンを押してない間は
                        // ボタン検知回数を記録
                        checkCount++;

                        // N回連続、同じ結果なら検知終了
                        if (checkCount > 10)
                        {
                            // Invoke waits for the UI thread. The check inside keeps a Tab from
                            // being sent after the capture has ended.
                            Invoke(new MethodInvoker(delegate ()
                            {
                                if (current()) SendKeys.Send("{TAB}");
                            }));
                        }
                    }
                    else
                    {
                        // Any change restarts the count, so the equal readings are counted only
                        // from the last change.
                        checkCount = 0;
                        Invoke(new MethodInvoker(delegate ()
                        {
                            if (!current()) return;
                            // １回でも違うボタン設定を取れたら、入力を受け付ける
                            state = tmp;
                            // テキストボックスにボタン震燈の変更を通知する
                            UpdateText(state);
                        }));
                    }
                    System.GC.Collect();
                    await Task.Delay(100);
                }
            });
        }

        /// <summary>
        /// Builds the text on the UI thread. For example, LT set with buttonState[2] and [5] gives
        /// "LT BT2 BT5 ", which is trimmed to "LT + BT2 + BT5". An empty value shows the no-setting
        /// label only once capture has stopped.
        /// </summary>
        public void UpdateText( PadConfigPadState state = null )
        {
            if (state == null)
            {
                state = this.state;
            }
            Invoke(new MethodInvoker(delegate ()
            {
                string text = "";
                if (state.LT )
                {
                    text += "LT ";
                }
                if (state.RT)
                {
                    text += "RT ";
                }
                for (int i=0;i<MAX_BUTTON;++i)
                {
                    if (state.buttonState[i])
                    {
                        text += "BT" + i.ToString() + " "; 
                    }
                }
                text = text.Trim().Replace(" ", " + ");
                if (!running && text.Length == 0)
                {
                    text = "設定なし";
                }
                this.Text = text;
            }));
        }

        /// <summary>
        /// Ends the capture by clearing running, which the poll loop and queued callbacks check. If
        /// nothing was captured, the backup comes back so that an empty capture does not erase the
        /// earlier setting.
        /// </summary>
        public void Stop()
        {
            // 入力受付を終了する
            BackColor = SystemColors.Control;
            running = false;
            // ボタン入力がなにもないときは
            // 入力前のボタンをつっこんで
            if(state.IsInitialState())
            {
                state = state_backup;
                UpdateText();
            }
        }

    }
}
