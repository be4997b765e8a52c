/*
 * Shared test machinery. Ui runs one STA thread with a message loop and sends every control access
 * there, and Window opens the program's main form on that thread, reaching its private fields and
 * methods by reflection. WorkFolder makes a per-test folder under /tmp the current directory. That
 * is where the program finds Setting.json and profiles, and where System.Management lists the COMn
 * and COMn.pnp files a port leaves. Board runs device.py with python3 so a port shows up there,
 * and keeps its stderr and flash dump. Tests nest them as folder, board, window, so disposal
 * closes the window and stops its watchers before the board stops and the folder goes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ImageTool.Tests
{
    // One UI thread for the whole run: every window of the tests lives on it, as in the program.
    public static class Ui
    {
        /// <summary>
        /// A hidden control whose window handle belongs to the UI thread. Invoke and BeginInvoke on
        /// it run delegates on that thread.
        /// </summary>
        private static readonly Control pump;

        /// <summary>
        /// The handle is forced by reading Handle before ready is set, so Invoke works as soon as
        /// the static constructor returns. Application.Run without a form keeps the loop alive for
        /// the whole run. The thread is a background thread so it does not keep the process alive.
        /// STA is what Windows Forms dialogs expect. Exceptions on the loop are printed instead of
        /// stopping it.
        /// </summary>
        static Ui()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(() =>
            {
                Application.ThreadException += (sender, e) => Console.WriteLine("UI thread exception: " + e.Exception);
                control = new Control();
                control.CreateControl();
                IntPtr handle = control.Handle;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            pump = control;
        }

        /// <summary>
        /// Blocks until func has run on the UI thread and returns its result. An exception in func
        /// is raised again in the caller.
        /// </summary>
        public static T Call<T>(Func<T> func)
        {
            return (T)pump.Invoke(func);
        }

        public static void Do(Action action)
        {
            pump.Invoke(action);
        }

        // For what opens a modal dialog: the call returns at once.
        public static void Post(Action action)
        {
            // Returns before the action runs, so an error inside it never reaches the caller.
            pump.BeginInvoke(action);
        }

        /// <summary>
        /// Polls every 100 ms on the calling thread. A condition that touches controls must wrap
        /// that in Ui.Call itself. The timeout message carries what, which callers use to attach a
        /// log.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what, int seconds = 60)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException("Timed out waiting for " + what);
                }
                Thread.Sleep(100);
            }
        }

        public static T WaitForForm<T>(Func<Form, bool> match, string what, int seconds = 60) where T : Form
        {
            T found = null;
            // Only visible forms count, and the last match in Application.OpenForms is taken. The
            // assignment inside the lambda hands the found form out of the wait.
            WaitFor(() => (found = Call(() => Application.OpenForms.Cast<Form>().Where(f => f.Visible).OfType<T>().LastOrDefault(f => match(f)))) != null, what, seconds);
            return found;
        }

        // Waits for a message box, closes it and returns "Caption: text".
        public static string Alarm(int seconds = 60)
        {
            // The message box is found by its type name MessageBoxForm, and its text is read from
            // the private msgbox_text field. The window caption, such as "Info", becomes the
            // prefix, giving strings like "Info: Mark block done.".
            Form box = WaitForForm<Form>(f => f.GetType().Name == "MessageBoxForm", "a message box", seconds);
            return Call(() =>
            {
                string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                string caption = box.Text;
                box.Close();
                return caption + ": " + text;
            });
        }

        // Types a path into the open file dialog and presses its Open/Save button.
        public static void AnswerFileDialog(string path)
        {
            // The dialog is a form whose type is named DialogForm. Its first drop-down combo box
            // is taken as the file-name box, and its buttons are matched with or without the &
            // mnemonic.
            Form dialog = WaitForForm<Form>(f => f.GetType().Name == "DialogForm", "a file dialog");
            Do(() =>
            {
                ComboBox name = Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = path;
                Controls(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save" || b.Text == "&Open" || b.Text == "&Save").PerformClick();
            });
        }

        /// <summary>
        /// Flattens the control tree depth-first, each control before its children, leaving out
        /// parent itself.
        /// </summary>
        public static Control[] Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c))).ToArray();
        }
    }

    // The main window, opened the way Program.Main opens it, in a working folder of its own.
    public sealed class Window : IDisposable
    {
        public readonly ImageTool Form;

        /// <summary>
        /// The form is created and shown inside Ui.Call so its handle, and every later access to
        /// it, belongs to the UI thread.
        /// </summary>
        public Window()
        {
            Form = Ui.Call(() =>
            {
                ImageTool form = new ImageTool();
                form.Show();
                return form;
            });
        }

        public T Get<T>(string field)
        {
            return Ui.Call(() => (T)typeof(ImageTool).GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Form));
        }

        public object Call(string method, params object[] args)
        {
            return Ui.Call(() => typeof(ImageTool).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(Form, args));
        }

        public string Log
        {
            // Get makes its own Ui.Call while already on the UI thread. Invoke from the owning
            // thread runs the delegate directly, so this nesting does not deadlock.
            get { return Ui.Call(() => Get<RichTextBox>("richTextBox1").Text); }
        }

        public void Click(string field)
        {
            // Posted because a menu item or button may open a modal dialog. Only ToolStripItem and
            // Button fields are handled; any other control fails its cast on the UI thread.
            Ui.Post(() =>
            {
                object control = typeof(ImageTool).GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Form);
                if (control is ToolStripItem)
                {
                    ((ToolStripItem)control).PerformClick();
                }
                else
                {
                    ((Button)control).PerformClick();
                }
            });
        }

        public void WaitForLog(string text, int seconds = 120)
        {
            // The timeout text is built once, before waiting, so the log it shows is the one at
            // the start of the wait.
            Ui.WaitFor(() => Log.Contains(text), "log line \"" + text + "\"; log:\n" + Log, seconds);
        }

        // File > Open through the menu and its dialog; waits for this load's own log line.
        public void Open(string profile)
        {
            // Splitting on the load line gives one more piece than it has occurrences. With one
            // earlier load there are 2 pieces, and this open must reach 3. So reloading the same
            // profile does not pass on the old line.
            string[] loaded = { "Device profile " + profile + " loaded." };
            int before = Log.Split(loaded, StringSplitOptions.None).Length;
            Click("toolStripMenuItem_Open");
            Ui.AnswerFileDialog(profile);
            Ui.WaitFor(() => Log.Split(loaded, StringSplitOptions.None).Length > before, loaded[0]);
        }

        public DataGridViewRow Row(int index)
        {
            return Ui.Call(() => Get<DataGridView>("dataGridView1").Rows[index]);
        }

        public void SetCell(int row, int column, object value)
        {
            Ui.Do(() => Get<DataGridView>("dataGridView1").Rows[row].Cells[column].Value = value);
        }

        public void SelectPort(string port)
        {
            // The COM list fills from the port query, whose captions end in "(COMn)", so the wait
            // allows time for the port to be listed.
            Ui.WaitFor(() => Ui.Call(() => Get<ComboBox>("comboBox_COM").Items.Cast<string>().Any(i => i.EndsWith("(" + port + ")"))), "port " + port + " in the COM list");
            Ui.Do(() =>
            {
                ComboBox combo = Get<ComboBox>("comboBox_COM");
                combo.SelectedItem = combo.Items.Cast<string>().First(i => i.EndsWith("(" + port + ")"));
            });
        }

        public void Dispose()
        {
            Ui.Do(() => Form.Close());
            // The program ends with its window; here the next test goes on, so its port watchers stop.
            Get<System.Management.ManagementEventWatcher>("insertWatcher").Stop();
            Get<System.Management.ManagementEventWatcher>("removeWatcher").Stop();
        }
    }

    // A working folder for one test, made the program's current folder.
    public sealed class WorkFolder : IDisposable
    {
        /// <summary>
        /// Four folders up from the test assembly's folder. Profile and Board resolve the stubs
        /// folder from here.
        /// </summary>
        public static readonly string Repo = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(WorkFolder).Assembly.Location), "..", "..", "..", ".."));
        public readonly string Path;
        private readonly string old;

        /// <summary>
        /// Changing Environment.CurrentDirectory affects the whole process, which is why tests do
        /// not run in parallel.
        /// </summary>
        public WorkFolder()
        {
            old = Environment.CurrentDirectory;
            Path = System.IO.Path.Combine("/tmp", "imagetool-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            Environment.CurrentDirectory = Path;
        }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        // A sample profile from stubs/profiles, its flash loader path made absolute with the program's own JsonUtils.
        public string Profile(string name, Action<PrivevioDeviceProfile> change = null)
        {
            // The sample is read encrypted, and Floader is made absolute against Repo so it still
            // resolves from the temporary folder. The optional change is applied, then the result
            // is written encrypted under the same name in the work folder.
            PrivevioDeviceProfile profile = (PrivevioDeviceProfile)JsonUtils.LoadFromFile(System.IO.Path.Combine(Repo, "stubs", "profiles", name), typeof(PrivevioDeviceProfile), true);
            profile.Floader = System.IO.Path.Combine(Repo, profile.Floader);
            if (change != null)
            {
                change(profile);
            }
            string path = File(name);
            JsonUtils.SaveToFile(path, profile, true);
            return path;
        }

        public void Settings(Action<RtSettings> change)
        {
            // A read-modify-write of the plain-JSON Setting.json, starting from default RtSettings
            // when the file does not exist yet.
            RtSettings settings = System.IO.File.Exists(File("Setting.json"))
                ? (RtSettings)JsonUtils.LoadFromFile(File("Setting.json"), typeof(RtSettings), false)
                : new RtSettings();
            change(settings);
            JsonUtils.SaveToFile(File("Setting.json"), settings, false);
        }

        public string Image(string name, int size, int seed)
        {
            byte[] data = new byte[size];
            // The same seed always gives the same bytes, so a test can rebuild the expected
            // content.
            new Random(seed).NextBytes(data);
            System.IO.File.WriteAllBytes(File(name), data);
            return File(name);
        }

        /// <summary>
        /// The previous directory is restored before the delete. An IOException from the delete is
        /// ignored, leaving the folder in place.
        /// </summary>
        public void Dispose()
        {
            Environment.CurrentDirectory = old;
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }

    // The board stand-in (stubs/device/device.py) publishing its port in the working folder.
    public sealed class Board : IDisposable
    {
        public readonly string Port;
        private readonly Process process;
        private readonly string dump;

        public Board(WorkFolder folder, string port, params string[] options)
        {
            Port = port;
            dump = folder.File(port + ".flash");
            // Runs the board script with the port name, --dir for where the port is published,
            // --dump for where its flash is written, and the extra options joined with spaces.
            ProcessStartInfo info = new ProcessStartInfo("python3",
                string.Format("\"{0}\" {1} --dir \"{2}\" --dump \"{3}\" {4}", System.IO.Path.Combine(WorkFolder.Repo, "stubs", "device", "device.py"), port, folder.Path, dump, string.Join(" ", options)));
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            process = Process.Start(info);
            // Output is declared below, but field initialisers run before the constructor body, so
            // it already exists here. The lock is needed because ErrorDataReceived runs on another
            // thread.
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) { lock (Output) { Output.AppendLine(e.Data); } } };
            process.BeginErrorReadLine();
            // Waits until both COMn and COMn.pnp exist, the pair PublishedPorts needs before it
            // lists the port.
            Ui.WaitFor(() => System.IO.File.Exists(folder.File(port)) && System.IO.File.Exists(folder.File(port + ".pnp")), "the board's port");
        }

        public readonly System.Text.StringBuilder Output = new System.Text.StringBuilder();

        public string Log
        {
            get { lock (Output) { return Output.ToString(); } }
        }

        // Stops the board and returns its whole flash.
        public byte[] Stop()
        {
            // Sends SIGTERM through kill and waits up to 10 s. A second call skips this once the
            // process has exited, so Stop followed by Dispose is harmless.
            if (!process.HasExited)
            {
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                process.WaitForExit(10000);
            }
            // Returns the flash dump the board wrote, or null if there is no dump file.
            return System.IO.File.Exists(dump) ? System.IO.File.ReadAllBytes(dump) : null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
