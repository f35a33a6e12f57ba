/*
 * Code-behind for the registration dialog: it shows the machine code, checks a pasted registration
 * string and, on success, saves the full record and locks the inputs. A disabled confirm button
 * marks a successful registration. Both the quit button and the closing handler turn that state
 * into DialogResult, which Register.Check reads after ShowDialog returns.
 */
using System.ComponentModel;
using System.Windows;

namespace VELROLIO.Utils
{
    /// <summary>
    /// RegistWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegistWindow : Window
    {
        private (string code,string key,string crateDate,string dueDate) lience = ("","","","");

        public RegistWindow()
        {
            InitializeComponent();
            // The displayed code is the KeyA encryption of ComputerInfo.GetComputerInfo(), and it
            // is kept in lience so it can be saved together with the key.
            lience.code = new EncryptionHelper().EncryptString(ComputerInfo.GetComputerInfo());
            tb_code.Text = lience.code;
        }

        private void btn_Quit_Click(object sender, RoutedEventArgs e)
        {
            if (btn_Comfirm.IsEnabled == false)
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
            this.Close();
        }

        private void btn_Comfirm_Click(object sender, RoutedEventArgs e)
        {
            if (tb_key.Text == string.Empty)
            {
                tb_Tip.Text = "请输入注册码！";
            }
            else
            {
                // The expected input is 144 characters: an 80-character key followed by
                // 32-character create and due dates, the same widths RegistFileHelper.ReadLience
                // uses.
                if (tb_key.Text.Length == 80 + 32 * 2)
                {
                    lience.key = tb_key.Text.Substring(0, 80);
                    lience.crateDate = tb_key.Text.Substring(80, 32);
                    lience.dueDate = tb_key.Text.Substring(80 + 32, 32);
                    // When the check fails, nothing on screen changes and the user may try again.
                    if (Register.CheckRegist(lience).flag)
                    {
                        // Joining the code with the 144-character input gives the 240-character
                        // layout that ReadLience parses, provided the code is 96 characters long.
                        string str = (lience.code + lience.key + lience.crateDate + lience.dueDate);
                        RegistFileHelper.WriteLience(str);
                        btn_Comfirm.IsEnabled = false;
                        tb_key.IsEnabled = false;
                        tb_Tip.Text = "注册成功!";
                    }
                }
                else
                {
                    tb_Tip.Text = "注册码错误!";
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (btn_Comfirm.IsEnabled == false)
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }
    }
}
