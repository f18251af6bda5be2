/*
 * Runs the main window of a calculation client. The start button clears the log and both chart
 * series, then runs a Client for the selected server on a background worker thread. The Client is
 * given this window, and the public and internal methods below are available to it. AddMessage,
 * ChangeStartButtonCount and StopEnabled each pass their UI change to the UI thread through
 * Dispatcher.Invoke. The stop button only sets the client's StopCal flag. Server selection
 * compares combo box text with ServerEnumToString labels, so those labels must match the items.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Threading;
using LiveCharts.Wpf;
using LiveCharts;
using LiveCharts.Defaults;
using System.Windows.Media;
using System.Windows.Automation;

namespace ValteVan
{
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Bound as the list box's DataContext; lines reach the log through AddMessage.
        /// </summary>
        BindingList<string> m_messages;
        /// <summary>
        /// Point collections of the two chart series, cleared on every start and filled by
        /// Addpoint.
        /// </summary>
        ChartValues<ScatterPoint> m_volumeValue;
        ChartValues<ScatterPoint> m_totalValue;
        /// <summary>
        /// Connect starts a client only while this is false; Stop_Click resets it to false.
        /// </summary>
        public bool ConnectionStatus { get; set; }
        /// <summary>
        /// Set to Shanghai in the constructor and changed by combo box selection; read when Connect
        /// creates the client.
        /// </summary>
        internal ServerEnum Server;
        public MainWindow()
        {
            Server = ServerEnum.Shanghai;
            // Must run before the lines below, because listbox, VolumeSeries and TotalSeries are
            // created by it.
            InitializeComponent();
            m_messages = new BindingList<string>();
            listbox.DataContext = m_messages;

            m_volumeValue = new ChartValues<ScatterPoint>();
            VolumeSeries.DataContext = m_volumeValue;
            m_totalValue = new ChartValues<ScatterPoint>();
            TotalSeries.DataContext = m_totalValue;
          
        }   
        /// <summary>
        /// Set in Connect and read by Stop_Click; after a run it still refers to the disposed
        /// client.
        /// </summary>
        private Client _client;
        private void Start_Click(object sender, RoutedEventArgs e)
        {

            // Clearing happens on the UI thread before the worker starts, so each run begins with
            // an empty log and empty charts.
            m_messages.Clear();
           
            m_volumeValue.Clear();
            m_totalValue.Clear();
            // Connect runs on a separate thread so the window keeps responding while Client.Start
            // runs; a background thread, so closing the window ends the program.
            var threadStart = new ThreadStart(Connect);
            var thread = new Thread(threadStart);
            thread.IsBackground = true;
            thread.Start();

        }
        private void Connect()
        {
            try
            {
                // If already marked as connected, no client is created and the thread simply ends.
                if (!ConnectionStatus)
                {
                    // The client is kept in _client so Stop_Click can set StopCal while Start is
                    // running on this thread, and it is disposed when Start returns or throws.
                    using (var client = _client = new Client(Server, this))
                    {
                        _client.Start();


                    }
           
                }
            }
            catch (Exception ex)
            {
                // Runs on the worker thread: AddMessage hands each line to the UI thread, and the
                // message box uses the ServiceNotification option rather than an owner window.
                AddMessage("错误");
                MessageBox.Show(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Hand,
                  MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                AddMessage("请尝试重新启动程序后重试");
                AddMessage("如该国内外网络环境正常，请联系开发者进行错误修复");
            }
        }
        /// <summary>
        /// Adds one point at x = item to each series; a zero is stored as NaN instead of 0, so
        /// Addpoint(3, 0, 12.5) adds (3, NaN) and (3, 12.5).
        /// </summary>
        public void Addpoint(double item,double volume,double tol)
        {
            if (volume == 0)
            {
                volume = double.NaN;
            }
            if (tol == 0)
            {
                tol = double.NaN;
            }
            m_volumeValue.Add(new ScatterPoint(item, volume));
            m_totalValue.Add(new ScatterPoint(item, tol));

        }
        public void AddMessage(string content)
        {
            // Invoke waits for the UI thread to run the action, so this is callable from the
            // worker; the newest line is then selected and scrolled into view.
            this.Dispatcher.Invoke(new Action(() =>
            {
                m_messages.Add(content);
                var item = listbox.Items[listbox.Items.Count - 1];
                listbox.SelectedItem = item;
                listbox.ScrollIntoView(item);


            }));
        }
        public void ChangeStartButtonCount(int count)
        {
            string content;
            // A count of 0 shows the plain label; a count of 4 gives "开始计算(P=4)". Only the
            // assignment runs on the UI thread.
            if ( count==0 )
            {
                content = "开始计算";
            }
            else
            {
                content = $"开始计算(P={count})";
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                start.Content = content;

            }));
        }
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens before the first run, because _client is only set in Connect.
            if (_client != null)
            {
                // Only raises the client's flag; the worker keeps running until Client.Start
                // returns, and the stop button stays disabled until StopEnabled(true) is called.
                _client.StopCal = true;
                StopEnabled(false);
                AddMessage("停止计算");
                ConnectionStatus = false;
            }

        }
        internal void StopEnabled(bool enabled)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                stop.IsEnabled = enabled;

            }));
        }
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so the border can act as a title bar only
            // for left-button drags.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Flipped by Last_Click, which changes the show button's text and translucent colour
        /// together with it.
        /// </summary>
        public bool AutoStep = false;
        private void Last_Click(object sender, RoutedEventArgs e)
        {
            if (AutoStep)
            {
                AutoStep = false;
                show.Content = "详细设置";
                show.Background = new System.Windows.Media.SolidColorBrush(Color.FromArgb(89, 41, 44, 74));
            }
            else
            {
                show.Content = "简易设置";
                AutoStep = true;
                show.Background = new System.Windows.Media.SolidColorBrush(Color.FromArgb(153, 74, 187, 186));
            }
        }
       
        private void ComboBoxItem_Selected(object sender, RoutedEventArgs e)
        {
            // Matching is by displayed text; an item matching no label leaves Server unchanged.
            ComboBoxItem item = sender as ComboBoxItem;
            if (item.Content.ToString() == ServerEnumToString(ServerEnum.Shanghai))
            {
                Server = ServerEnum.Shanghai;
            }
            else if(item.Content.ToString() == ServerEnumToString(ServerEnum.Virginia))
            {
                Server = ServerEnum.Virginia;
            }
            else if (item.Content.ToString() == ServerEnumToString(ServerEnum.Local))
            {
                Server = ServerEnum.Local;
            }
        }
        internal static string ServerEnumToString(ServerEnum server)
        {
            switch (server)
            {
                case ServerEnum.Shanghai: return "上海（推荐服务器）";
                case ServerEnum.Virginia: return "弗吉尼亚（国外服务器）";
                case ServerEnum.Local: return "本地（局域网服务器）";
                // Any value outside the three named cases falls back to the Shanghai label.
                default: return "上海（推荐服务器）";
            }
        }
       
    }
   
}
