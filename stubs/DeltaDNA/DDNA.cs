// Stand-in for the deltaDNA analytics SDK (DeltaDNA: DDNA, Logger, GameEvent, Product), written for this project.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace DeltaDNA
{
	public class Logger
	{
		public enum Level
		{
			DEBUG,
			INFO,
			WARNING,
			ERROR
		}
	}

	public class DDNA
	{
		static DDNA instance;

		public static DDNA Instance
		{
			get
			{
				if (instance == null)
					instance = new DDNA();
				return instance;
			}
		}

		// Every event recorded in this process, oldest first, kept for runs and tests to read.
		public static readonly List<GameEvent> Recorded = new List<GameEvent>();

		public string ClientVersion { get; set; }

		Logger.Level loggingLevel = Logger.Level.WARNING;

		public void SetLoggingLevel(Logger.Level level)
		{
			loggingLevel = level;
		}

		/// <summary>
		/// This only writes a log line at INFO or DEBUG level, whereas the real SDK starts a
		/// session that uploads events to the collect URL.
		/// </summary>
		public void StartSDK(string envKey, string collectURL, string engageURL)
		{
			if (loggingLevel <= Logger.Level.INFO)
				Debug.Log("[DDSDK] started: environment " + envKey + ", collect " + collectURL + ", engage " + engageURL + ", client version " + ClientVersion);
		}

		/// <summary>
		/// Nothing is sent: the event is kept in Recorded and logged whatever the logging level,
		/// whereas the real SDK queues it for upload.
		/// </summary>
		public void RecordEvent(GameEvent gameEvent)
		{
			Recorded.Add(gameEvent);
			Debug.Log("[DDSDK] RecordEvent " + gameEvent.ToJson());
		}
	}

	public class GameEvent
	{
		public GameEvent(string name)
		{
			Name = name;
		}

		public string Name { get; }

		// Parameter values as given: int, bool, string or Product.
		public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

		public GameEvent AddParam(string key, object value)
		{
			Parameters[key] = value;
			return this;
		}

		public string ToJson()
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in Parameters)
			{
				Product product = pair.Value as Product;
				eventParams[pair.Key] = product != null ? product.Parameters : pair.Value;
			}
			return JsonSerializer.Serialize(new Dictionary<string, object> { ["eventName"] = Name, ["eventParams"] = eventParams });
		}
	}

	public class Product
	{
		// Laid out as deltaDNA sends it: realCurrency, virtualCurrencies and items.
		public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

		public Product SetRealCurrency(string type, int amount)
		{
			Parameters["realCurrency"] = new Dictionary<string, object>
			{
				["realCurrencyType"] = type,
				["realCurrencyAmount"] = amount
			};
			return this;
		}

		public Product AddVirtualCurrency(string name, string type, int amount)
		{
			List("virtualCurrencies").Add(new Dictionary<string, object>
			{
				["virtualCurrency"] = new Dictionary<string, object>
				{
					["virtualCurrencyName"] = name,
					["virtualCurrencyType"] = type,
					["virtualCurrencyAmount"] = amount
				}
			});
			return this;
		}

		public Product AddItem(string name, string type, int amount)
		{
			List("items").Add(new Dictionary<string, object>
			{
				["item"] = new Dictionary<string, object>
				{
					["itemName"] = name,
					["itemType"] = type,
					["itemAmount"] = amount
				}
			});
			return this;
		}

		List<object> List(string key)
		{
			object list;
			if (!Parameters.TryGetValue(key, out list))
			{
				list = new List<object>();
				Parameters[key] = list;
			}
			return (List<object>)list;
		}

		// ISO 4217 currencies whose minor unit is not the usual hundredth.
		static readonly HashSet<string> noMinorUnit = new HashSet<string> { "BIF", "CLP", "DJF", "GNF", "ISK", "JPY", "KMF", "KRW", "PYG", "RWF", "UGX", "UYI", "VND", "VUV", "XAF", "XOF", "XPF" };
		static readonly HashSet<string> thousandths = new HashSet<string> { "BHD", "IQD", "JOD", "KWD", "LYD", "OMR", "TND" };
		static readonly HashSet<string> tenThousandths = new HashSet<string> { "CLF", "UYW" };

		// An amount in the currency's minor units, as deltaDNA expects it: ("EUR", 1.99) is 199,
		// ("JPY", 120) is 120, ("KWD", 1.5) is 1500.
		public static int ConvertCurrency(string code, decimal value)
		{
			int exponent = noMinorUnit.Contains(code) ? 0 : thousandths.Contains(code) ? 3 : tenThousandths.Contains(code) ? 4 : 2;
			decimal factor = 1m;
			for (int i = 0; i < exponent; i++)
				factor *= 10m;
			return (int)Math.Round(value * factor, MidpointRounding.AwayFromZero);
		}
	}
}
