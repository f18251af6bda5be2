/*
 * Runs a WPF login window for a Grasshopper component. It gets an OAuth password-grant access
 * token, caches the username and token in a binary file in the temp folder, and then fetches
 * assembly bytes from a local TCP service into GlobalVariable.MeshAssembly. The constructor
 * restores a cache younger than one day and starts one shared five-minute timer; each tick asks
 * the server, through IsPermissionValidAsync, whether the cached user and this machine's network
 * address are still permitted. Login and logout share Login_Click, which branches on the button
 * label. SetControlStatus toggles the inputs and then expires the component's solution so
 * Grasshopper recomputes.
 */
using IdentityModel.Client;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NorraDex.Ameba_Componet
{
    /// <summary>
    /// LoginForm.xaml 的交互逻辑
    /// </summary>
    public partial class LoginForm:Window
    {
        /// <summary>
        /// Cast with "as", so it is null when the passed component is not a Versions;
        /// SetControlStatus and Remember dereference it.
        /// </summary>
        private Versions component;
        /// <summary>
        /// Static, so only the first window created starts the timer; later windows reuse it, and
        /// its Tick stays bound to that first instance's handler and fields.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer timer = null;
        /// <summary>
        /// Counts consecutive ticks whose server check returned null; a successful check resets it
        /// to zero.
        /// </summary>
        private int failedCheckCount = 0;
        /// <summary>
        /// Cache layout is the username string followed by the token string, each length-prefixed
        /// by BinaryWriter; the writer in Login_Click and both readers must keep this order.
        /// </summary>
        private static string file = Path.Combine(Path.GetTempPath(), "mesh.a");
        /// <summary>
        /// Start of the one-day cache window, taken from the file's LastWriteTime on restore or
        /// from DateTime.Now on login.
        /// </summary>
        private static DateTime loginDatetime;
        /// <summary>
        /// Loopback TCP port that GetMesh connects to.
        /// </summary>
        public int port = 156;
        /// <summary>
        /// Static, so every window shares the last obtained token; GetMesh sends this value rather
        /// than re-reading the file.
        /// </summary>
        private static String access_token;
        public LoginForm(Grasshopper.Kernel.IGH_Component component)
        {
            InitializeComponent();
            this.component = component as Versions;

            #region 文件读缓存

            // This local shadows the static field, which is why the field is written as
            // LoginForm.file.
            FileInfo file = new FileInfo(LoginForm.file);
            if (file.Exists)
            {
                TimeSpan timeSpan = TimeSpan.FromDays(1);
                loginDatetime = file.LastWriteTime;
                //lastLoginTime 应该小于1天
                TimeSpan time = DateTime.Now - loginDatetime;
                // Remaining validity is one day minus the file's age: written 20 hours ago gives 4
                // hours and restores; at 25 hours it gives -1 hour and skips restore. In that case
                // neither branch calls SetControlStatus.
                time = timeSpan - time;
                if (time>TimeSpan.Zero)
                {
                    using (FileStream fileStream = file.OpenRead())
                    using (var breader = new BinaryReader(fileStream))
                    {
                        // Invoke is synchronous, so the username is read inside the lambda before
                        // the token is read below, which keeps the file order.
                        Dispatcher.Invoke(() =>
                        {
                            user.Text = breader.ReadString();
                            // The password is never cached, so a fixed mask is shown. The logout
                            // label makes the next click take the logout branch.
                            password.Password = "xxxxxx";
                            remember.IsChecked = true;
                            loginButton.Content = "注 销";
                        });
                        access_token = breader.ReadString();

                        // Inputs are locked, but the button stays enabled so the user can log out.
                        SetControlStatus(false, true);
                    }
                }
            }
            else
            {
                SetControlStatus(true);
            }
            #endregion

            if (timer == null)
            {
                timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = TimeSpan.FromMinutes(5);
                timer.Tick += Timer_Tick;
                timer.Start();
            }
        }

        private async void Timer_Tick(object e, EventArgs f)
        {
            try
            {
                // A check runs only when an assembly exists, its state is neither Succeed nor
                // Repeat, and the cache file is present.
                if (GlobalVariable.MeshAssembly.Assembly != null && GlobalVariable.MeshAssembly.State != MeshState.Succeed && GlobalVariable.MeshAssembly.State != MeshState.Repeat && File.Exists(file))
                {
                    // null means the server could not be reached or answered oddly; false means
                    // the server denied permission.
                    bool? state = await IsPermissionValidAsync();
                    if (state != null)
                    {
                        if (!state.Value)
                        {
                            //再次登录
                            GlobalVariable.MeshAssembly = new MeshAssembly(MeshState.Repeat, null);
                            // Marking the assembly as Repeat and deleting the cache means the next
                            // window opens with empty, enabled login fields.
                            SetControlStatus(true);
                            Dispatcher.Invoke(() =>
                            {
                                password.Password = null;
                                user.Text = null;
                            });
                            File.Delete(file);
                            MessageBox.Show(this, "用户已在别的电脑登录!", "Mesh认证", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            failedCheckCount = 0;
                        }
                    }
                    else
                    {
                        failedCheckCount++;
                        // At five minutes per tick, 120 consecutive failures is ten hours without
                        // a usable answer.
                        if (failedCheckCount > 120)
                        {
                            //警告，无法连接到服务器，禁止使用此插件
                            GlobalVariable.MeshAssembly = new MeshAssembly(MeshState.Error, null);
                            MessageBox.Show(this,"无法连接到认证服务器，请稍后使用此插件!","Mesh认证",MessageBoxButton.OK,MessageBoxImage.Warning);
                        }
                    }
                   
                }
            }
            catch (Exception)
            {
                // Any failure inside the check drops the external assembly reference instead of
                // propagating from the async void handler.
                GlobalVariable.ExternalMesh = null;
            }
            
            

        }

        /// <summary>
        /// Reads the token from the cache file, not from the static field, and returns true or
        /// false from the server, or null on any HTTP, parse or IO failure.
        /// </summary>
        public static async Task<bool?> IsPermissionValidAsync()
        {
            try
            {
                string _access_token;
                using (var breader = new BinaryReader(File.OpenRead(LoginForm.file)))
                {
                    // Skips the username so the second read yields the token.
                    breader.ReadString();
                    _access_token = breader.ReadString();
                }
                // The second client is nested inside the first client's using block, so the shared
                // handler is still undisposed when the second client uses it.
                var middlewareApi = new HttpClientHandler() { UseCookies = false, AllowAutoRedirect = false };
                using (var httpClient = new HttpClient(middlewareApi))
                {
                    httpClient.SetBearerToken(_access_token);
                    var http = await httpClient.GetAsync(GlobalVariable.baseAdddress + "api/MESH");
                    if (!http.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    var content = await http.Content.ReadAsStringAsync();
                    // A response without a "user" key throws here, and the catch turns that into
                    // null.
                    var username = JObject.Parse(content)["user"].ToString();

                    using (var client = new HttpClient(middlewareApi))
                    {
                        http = await client.PostAsync(GlobalVariable.baseAdddress + "api/permission/isvalid", new FormUrlEncodedContent(
                            new[]
                            {
                            new KeyValuePair<string,string>("user",username),
                            new KeyValuePair<string,string>("address",GetMacByNetworkInterface()),
                            }
                            ));
                        if (!http.IsSuccessStatusCode)
                        {
                            return null;
                        }
                        content = await http.Content.ReadAsStringAsync();
                        // The body must parse as a boolean, such as "true" or "False"; anything
                        // else throws FormatException and returns null.
                        return bool.Parse(content);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SetControlStatus(bool enabled)
        {
            // Gives the login button the same enabled state as the inputs.
            SetControlStatus(enabled,enabled);
        }

        public void SetControlStatus(bool enabled,bool loginEnabled)
        {
            // Marshals to the window's thread so the login worker thread can call this method.
            Dispatcher.Invoke(() => {
                user.IsEnabled = enabled;
                password.IsEnabled = enabled;
                loginButton.IsEnabled = loginEnabled;
                remember.IsEnabled = enabled;
                if (enabled)
                {
                    // Clears the status text only when unlocking, so a success message stays
                    // visible while the inputs are locked.
                    data.Content = null;
                }
            });
            // The component's recompute must run on Rhino's UI thread.
            Rhino.RhinoApp.InvokeOnUiThread(new Action(() => component.ExpireSolution(true)));
        }

        public void WriteMessage(string content)
        {
            Dispatcher.Invoke(() =>
            {
                data.Content = content;
            });
        }

        #region 控件
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            // The same button toggles between login and logout, and its label selects the branch.
            if ((sender as ActionButton).Content as string == "登 录")
            {
                if (string.IsNullOrWhiteSpace(user.Text) || string.IsNullOrWhiteSpace(password.Password))
                {
                    this.WriteMessage("登录失败，用户名或密码为空");
                    return;
                }
                var handler = new HttpClientHandler() { UseCookies = false, AllowAutoRedirect = false };
                // The async lambda's thread ends at its first await and the rest continues on the
                // thread pool, so every control access after this goes through Dispatcher.
                new Thread(async () =>
                {
                    string usernameK = null, passwordK = null;
                    // WPF controls are thread-bound, so their values are copied on the UI thread
                    // first.
                    Dispatcher.Invoke(() =>
                    {
                          usernameK = user.Text;
                          passwordK = password.Password;
                    });
                 
                    using (var client = new HttpClient(handler))
                    {
                        //按理来说logout_time需要服务器生成，这里不生成，使用本地的时间
                        var identity = await client.RequestPasswordTokenAsync(new PasswordTokenRequest
                        {
                            Address = GlobalVariable.baseAdddress + "connect/token",
                            ClientId = "YOUR_CLIENT_ID",
                            ClientSecret = "YOUR_CLIENT_SECRET",
                            UserName = usernameK,
                            Password = passwordK,
                            Scope = "offline_access"
                        });

                        if (identity.IsError)
                        {
                            if (identity.HttpStatusCode == HttpStatusCode.Unauthorized)
                            {
                                WriteMessage("用户名或密码错误!");
                            }
                            else if (identity.HttpStatusCode == 0)
                            {
                                WriteMessage("无法连接到认证服务器，请稍后使用此插件！");
                            }
                            else if (identity.HttpStatusCode == HttpStatusCode.BadRequest)
                            {
                                WriteMessage("请求范围无效,请勿开启多个Ameba!");
                            }
                            else
                            {
                                WriteMessage($"请求失败，状态码:{(int)identity.HttpStatusCode}");
                            }
                            return;
                        }
                        loginDatetime= DateTime.Now;
                        access_token = identity.AccessToken;
                        #region 文件读写缓存
                        var fileInfo = new FileInfo(file);
                        //0.保存上次登录账号
                        //1.保存token以及登录时间，下次登录如果小于指定时间，不获取新token（还是要发送mac地址）
                        if (fileInfo.Exists)
                        {
                            // The old cache is deleted before Create writes a fresh file and sets
                            // a new LastWriteTime for the one-day window.
                            fileInfo.Delete();
                        }
                        using (var fileStream = fileInfo.Create())
                        using (var bwriter = new BinaryWriter(fileStream))
                        {
                            bwriter.Write(usernameK);
                            bwriter.Write(access_token);
                        }
                        #endregion
                        try
                        {
                            // GetMesh throws when nothing listens on the port; the catch shows the
                            // exception text plus its inner message.
                            if (GetMesh())
                            {
                                WriteMessage($"MESH CLUSTER登陆成功 缓存有效期至：{loginDatetime}");
                            }
                            else
                            {
                                WriteMessage($"MESH CLUSTER未知原因,请求失败 缓存有效期至：{loginDatetime}");
                            }
                        }
                        catch (Exception exception)
                        {
                            var msg = exception.Message;
                            if (exception.InnerException != null)
                                msg += exception.InnerException.Message;
                            MessageBox.Show(msg, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        // Locks every input, including the button, once the login attempt
                        // finishes.
                        SetControlStatus(false);

                    }
                }).Start();
            }
            else if ((sender as ActionButton).Content as string == "注 销")
            {
                try
                {
                    // Remaining cache time: logging out 3h30m after login shows 20 hours 30
                    // minutes.
                    var time = DateTime.Now - loginDatetime;
                    time = TimeSpan.FromDays(1) - time;
                    if (GetMesh())
                    {
                        WriteMessage($"已登出，{time.Hours}小时{time.Minutes}分钟后重新登录");
                    }
                    else
                    {
                        WriteMessage($"网络异常 缓存有效期至{time.Hours}小时{time.Minutes}分钟后");
                    }
                    // The button is disabled after logout; the inputs stay as they were.
                    Dispatcher.Invoke(() => loginButton.IsEnabled = false);
                }
                catch (Exception error)
                {
                    MessageBox.Show(this, error.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Returns the address of whichever interface is enumerated first, whatever its type or
        /// status, as hyphen-separated hex pairs. If the list is empty or the call throws, it
        /// returns a fixed fallback string.
        /// </summary>
        public static string GetMacByNetworkInterface()
        {
            try
            {
                var nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var nic in nics)
                {
                    return BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes());
                }
            }
            catch (Exception)
            {
            }

            return "110101010111";
        }

        public bool GetMesh()
        {
            // Protocol: send "Bear" and expect "Class", then send "NorraDex", the token and the
            // address, then read an Int32 length followed by that many bytes. Strings use
            // BinaryWriter's length prefix, so the peer must read them the same way. BinaryWriter
            // rejects a null string, so access_token must already be set.
            using (var client = new TcpClient("127.0.0.1", port))
            {
                using (var stream = client.GetStream())
                using (var bWriter = new BinaryWriter(stream))
                using (var bReader = new BinaryReader(stream))
                {
                    bWriter.Write("Bear");
                    bWriter.Flush();
                    if(bReader.ReadString() != "Class")
                    {
                        return false;
                    }
                    bWriter.Write("NorraDex");
                    bWriter.Flush();
                    bWriter.Write(access_token);
                    bWriter.Write(GetMacByNetworkInterface());
                    bWriter.Flush();
                    var size = bReader.ReadInt32();
                    // A length of zero means the service refused, and MeshAssembly is left
                    // unchanged.
                    if(size == 0)
                    {
                        return false;
                    }
                    // ReadBytes can return fewer than size bytes if the stream closes early.
                    GlobalVariable.MeshAssembly = new MeshAssembly(MeshState.Succeed,bReader.ReadBytes(size));
                    return true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Resolves to the same path as the static file field.
        /// </summary>
        private static string CacheFilePath => global::System.IO.Path.Combine(global::System.IO.Path.GetTempPath(), "mesh.a");

        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            //清理缓存文件
            if (File.Exists(CacheFilePath))
            {
                File.Delete(CacheFilePath);
                // loginDatetime is reset only when a cache file was actually deleted.
                loginDatetime = DateTime.MinValue;
            }
            SetControlStatus(true);
            Dispatcher.Invoke(() =>
            {
                password.Password = null;
                user.Text = null;
                data.Content = null;
                // Restores the login label so the next click of the shared button logs in.
                loginButton.Content = "登 录";
            });
        }

        //移动面板
        private void Mouse_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        //关闭面板
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        //保存用户登录状态
        private void Remember(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so the flag is copied only when the box is definitely checked
            // or unchecked.
            if(remember.IsChecked.HasValue)
                component.remenber = remember.IsChecked.Value;
        }
    }
}
