/// <summary>
/// The login window's button (LoginForm.xaml maps its "controls" prefix to the global namespace).
/// </summary>
public class ActionButton : System.Windows.Controls.Button
{
}
