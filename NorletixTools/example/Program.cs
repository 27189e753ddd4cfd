using System;
using System.Drawing;
using System.Windows.Forms;
using Norletix.Tools.JoyPad;
using Norletix.Tools.tools.forms;
using Norletix.Tools.tools.gadget;

namespace NorletixExample
{
    /// <summary>
    /// A gadget window built on NorletixTools: it is dragged by the mouse, keeps its place in
    /// setting.xml through SaveData, and captures a pad button combination in a text box.
    /// </summary>
    public class ExampleForm : GadgetForm
    {
        public ExampleForm()
        {
            Text = "NorletixTools example";
            ClientSize = new Size(260, 110);

            var label = new SmartAlignLabel
            {
                Text = "ドラッグで移動、位置は保存されます。下の欄を選んでパッドのボタンを押してください。",
                Location = new Point(8, 8),
                Size = new Size(244, 60),
            };
            var padConfig = new PadConfigTextBox
            {
                Location = new Point(8, 76),
                Width = 244,
            };
            Controls.Add(label);
            Controls.Add(padConfig);
            SetFormMovable(label);
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
