/*
 * A stand-in for Windows' System.Management (WMI) so the program runs under Mono, whose own
 * assembly throws from Get() and Start() and kills the process from the watcher's finalizer.
 * It holds only the members the program uses. Serial ports are published the way a plugged board
 * shows up: a device stand-in links COMn in the working folder to its pty and writes COMn.pnp
 * holding the PnP device ID Windows would report for the port; it removes both when it stops.
 * A query "select * from Win32_PnPEntity" or "select * from Win32_SerialPort" gives one object per
 * published port (a COMn.pnp whose COMn link reaches a device). A started ManagementEventWatcher
 * looks every 2 s and raises EventArrived when a port appears (__InstanceCreationEvent) or goes
 * (__InstanceDeletionEvent).
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
	public class ManagementException : SystemException
	{
		public ManagementException(string message) : base(message) { }
	}

	public class ConnectionOptions
	{
	}

	public class ManagementPath
	{
		public ManagementPath(string path) { Path = path; }
		public string Path { get; set; }
	}

	public class ManagementScope
	{
		public ManagementScope(ManagementPath path, ConnectionOptions options)
		{
			Path = path;
			Options = options;
		}
		public ManagementPath Path { get; set; }
		public ConnectionOptions Options { get; set; }
	}

	public abstract class ManagementQuery
	{
		protected ManagementQuery(string query) { QueryString = query; }
		public virtual string QueryString { get; set; }
	}

	public class ObjectQuery : ManagementQuery
	{
		public ObjectQuery(string query) : base(query) { }
	}

	public class EventQuery : ManagementQuery
	{
		public EventQuery(string query) : base(query) { }
	}

	public class WqlEventQuery : EventQuery
	{
		public WqlEventQuery(string query) : base(query) { }
	}

	public class PropertyData
	{
		internal PropertyData(string name, object value)
		{
			Name = name;
			Value = value;
		}
		public string Name { get; private set; }
		public object Value { get; set; }
	}

	public class PropertyDataCollection
	{
		private readonly Dictionary<string, PropertyData> props = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

		internal void Add(string name, object value) { props[name] = new PropertyData(name, value); }

		public PropertyData this[string propertyName]
		{
			get
			{
				PropertyData p;
				if (!props.TryGetValue(propertyName, out p))
					throw new ManagementException("Not found");
				return p;
			}
		}
	}

	public class ManagementBaseObject
	{
		private readonly PropertyDataCollection properties = new PropertyDataCollection();

		public PropertyDataCollection Properties { get { return properties; } }

		public object this[string propertyName]
		{
			get { return properties[propertyName].Value; }
		}
	}

	public class ManagementObject : ManagementBaseObject
	{
	}

	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private readonly List<ManagementObject> objects;

		internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }

		public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }

		public void Dispose() { }
	}

	public class ManagementObjectSearcher : IDisposable
	{
		public ManagementObjectSearcher(string queryString) : this(null, new ObjectQuery(queryString)) { }

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
		{
			Scope = scope;
			Query = query;
		}

		public ManagementScope Scope { get; set; }
		public ObjectQuery Query { get; set; }

		public ManagementObjectCollection Get()
		{
			Match m = Regex.Match(Query.QueryString ?? "", @"^\s*select\s+\*\s+from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
			if (!m.Success)
				throw new ManagementException("Invalid query");
			string className = m.Groups[1].Value;
			if (!className.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase) &&
				!className.Equals("Win32_SerialPort", StringComparison.OrdinalIgnoreCase))
				throw new ManagementException("Invalid class");

			var list = new List<ManagementObject>();
			foreach (KeyValuePair<string, string> port in PublishedPorts.List())
			{
				string caption = "USB Serial Device (" + port.Key + ")";
				var mo = new ManagementObject();
				mo.Properties.Add("Caption", caption);
				mo.Properties.Add("Name", caption);
				mo.Properties.Add("PNPDeviceID", port.Value);
				mo.Properties.Add("DeviceID", className.Equals("Win32_SerialPort", StringComparison.OrdinalIgnoreCase) ? port.Key : port.Value);
				list.Add(mo);
			}
			return new ManagementObjectCollection(list);
		}

		public void Dispose() { }
	}

	/* The ports published in the working folder: port name -> PnP device ID, ordered by number. */
	internal static class PublishedPorts
	{
		// Mono's File.Exists is true for a dangling link; access() follows the link to the device.
		[DllImport("libc", SetLastError = true)]
		private static extern int access(string path, int mode);

		public static List<KeyValuePair<string, string>> List()
		{
			var ports = new List<KeyValuePair<string, string>>();
			foreach (string pnp in Directory.GetFiles(Directory.GetCurrentDirectory(), "COM*.pnp"))
			{
				string port = Path.GetFileNameWithoutExtension(pnp);
				string link = Path.Combine(Path.GetDirectoryName(pnp), port);
				if (!Regex.IsMatch(port, @"^COM[0-9]+$") || access(link, 0) != 0)
					continue;
				string id;
				try
				{
					id = File.ReadAllText(pnp).Trim();
				}
				catch (IOException)
				{
					continue; // removed while being read
				}
				if (id.Length > 0)
					ports.Add(new KeyValuePair<string, string>(port, id));
			}
			return ports.OrderBy(p => int.Parse(p.Key.Substring(3))).ToList();
		}
	}

	public class EventArrivedEventArgs : EventArgs
	{
	}

	public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

	public class ManagementEventWatcher : IDisposable
	{
		private const int PollMilliseconds = 2000;
		private ManualResetEvent stopped;

		public EventQuery Query { get; set; }

		public event EventArrivedEventHandler EventArrived;

		public void Start()
		{
			string q = Query == null ? "" : Query.QueryString ?? "";
			bool creation = q.IndexOf("__InstanceCreationEvent", StringComparison.OrdinalIgnoreCase) >= 0;
			bool deletion = q.IndexOf("__InstanceDeletionEvent", StringComparison.OrdinalIgnoreCase) >= 0;
			if (!creation && !deletion)
				throw new ManagementException("Invalid query");

			Stop();
			var stop = stopped = new ManualResetEvent(false);
			var known = new HashSet<string>(PublishedPorts.List().Select(p => p.Key + "\n" + p.Value));
			var thread = new Thread(() =>
			{
				while (!stop.WaitOne(PollMilliseconds))
				{
					var now = new HashSet<string>(PublishedPorts.List().Select(p => p.Key + "\n" + p.Value));
					int arrived = now.Count(p => !known.Contains(p));
					int gone = known.Count(p => !now.Contains(p));
					known = now;
					for (int i = (creation ? arrived : 0) + (deletion ? gone : 0); i > 0 && !stop.WaitOne(0); i--)
						Raise();
				}
			});
			thread.IsBackground = true;
			thread.Name = "ManagementEventWatcher";
			thread.Start();
		}

		private void Raise()
		{
			EventArrivedEventHandler handler = EventArrived;
			if (handler == null)
				return;
			try
			{
				handler(this, new EventArrivedEventArgs());
			}
			catch (Exception e)
			{
				// WMI delivers events on its own thread; a failing handler must not end the process.
				Console.Error.WriteLine("EventArrived handler failed: " + e);
			}
		}

		public void Stop()
		{
			if (stopped != null)
			{
				stopped.Set();
				stopped = null;
			}
		}

		public void Dispose() { Stop(); }
	}
}
