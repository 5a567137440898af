using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GarviTor.Spatial.PLYFiles
{
	/// <summary>
	/// A binary little-endian PLY file: elements, each with a count and scalar or list properties.
	/// Built empty, elements and their values are added and written; built from a stream, the header
	/// is read (HeaderReadError tells of a failure), lists are configured to receive properties and
	/// the data is read into them.
	/// </summary>
	public class PlyFile
	{
		private const string s_Format = "binary_little_endian";

		private static readonly (string name, Type type)[] s_Types =
		{
			("char", typeof(sbyte)), ("uchar", typeof(byte)), ("short", typeof(short)), ("ushort", typeof(ushort)),
			("int", typeof(int)), ("uint", typeof(uint)), ("float", typeof(float)), ("double", typeof(double)),
			("int8", typeof(sbyte)), ("uint8", typeof(byte)), ("int16", typeof(short)), ("uint16", typeof(ushort)),
			("int32", typeof(int)), ("uint32", typeof(uint)), ("float32", typeof(float)), ("float64", typeof(double))
		};

		private sealed class Property
		{
			public string Name;
			public Type Type;
			public Type ListCountType;
			public IList Values;
			public IList Target;
		}

		private sealed class Element
		{
			public string Name;
			public int Count;
			public readonly List<Property> Properties = new List<Property>();
			public bool HasData => Properties.All(p => p.Values != null);
			public bool IsRequested => Properties.Any(p => p.Target != null);
		}

		private readonly List<Element> m_Elements = new List<Element>();
		private readonly Stream m_Stream;

		public string HeaderReadError { get; private set; } = string.Empty;

		public PlyFile()
		{
		}

		/// <summary>
		/// Reads the header from the stream, leaving it at the start of the data.
		/// </summary>
		public PlyFile(Stream stream)
		{
			m_Stream = stream;
			try
			{
				ReadHeader();
			}
			catch (Exception ex)
			{
				HeaderReadError = "Error reading the PLY file header: " + ex.Message;
			}
		}

		private string ReadLine()
		{
			var bytes = new List<byte>();
			while (true)
			{
				int b = m_Stream.ReadByte();
				if (b < 0)
					throw new EndOfStreamException("The header has no end_header line.");
				if (b == '\n')
					return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\r');
				bytes.Add((byte)b);
			}
		}

		private void ReadHeader()
		{
			if (ReadLine() != "ply")
			{
				HeaderReadError = "The file is not a PLY file.";
				return;
			}
			Element element = null;
			for (string line = ReadLine(); line != "end_header"; line = ReadLine())
			{
				var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0] == "comment" || words[0] == "obj_info")
					continue;
				switch (words[0])
				{
					case "format":
						if (words.Length < 2 || words[1] != s_Format)
						{
							HeaderReadError = $"Only {s_Format} PLY files can be read, not '{line}'.";
							return;
						}
						break;
					case "element":
						element = new Element { Name = words[1], Count = int.Parse(words[2]) };
						m_Elements.Add(element);
						break;
					case "property":
						if (element == null)
						{
							HeaderReadError = $"Property before any element: '{line}'.";
							return;
						}
						var property = words[1] == "list"
							? new Property { ListCountType = TypeOf(words[2]), Type = TypeOf(words[3]), Name = words[4] }
							: new Property { Type = TypeOf(words[1]), Name = words[2] };
						if (property.Type == null || (words[1] == "list" && property.ListCountType == null))
						{
							HeaderReadError = $"Unknown PLY data type in '{line}'.";
							return;
						}
						element.Properties.Add(property);
						break;
					default:
						HeaderReadError = $"Unexpected PLY header line '{line}'.";
						return;
				}
			}
		}

		private static Type TypeOf(string name) => s_Types.FirstOrDefault(t => t.name == name).type;

		private static string NameOf(Type type) => s_Types.FirstOrDefault(t => t.type == type).name;

		private Element Find(string elementName) => m_Elements.FirstOrDefault(e => e.Name == elementName);

		private bool AddProperty(string elementName, int count, Property property, ref string errorMessage)
		{
			if (NameOf(property.Type) == null || (property.ListCountType != null && NameOf(property.ListCountType) == null))
			{
				errorMessage = $"{property.Type.Name} is not a PLY data type.";
				return false;
			}
			var element = Find(elementName);
			if (element == null)
			{
				element = new Element { Name = elementName, Count = count };
				m_Elements.Add(element);
			}
			else if (element.Count != count)
			{
				errorMessage = $"PLY element {elementName} has {element.Count} entries, not {count}.";
				return false;
			}
			if (element.Properties.Any(p => p.Name == property.Name))
			{
				errorMessage = $"PLY element {elementName} already has a property {property.Name}.";
				return false;
			}
			element.Properties.Add(property);
			return true;
		}

		/// <summary>
		/// Adds a property with its values to the element (made with one entry per value if new).
		/// </summary>
		public bool AddElementProperties<T>(string elementName, string propertyName, List<T> values, ref string errorMessage)
		{
			return AddElementProperties(elementName, new List<string> { propertyName }, values, ref errorMessage);
		}

		/// <summary>
		/// Adds properties to the element, the values giving each entry's properties in turn (so
		/// x, y, z for properties x, y, z and one entry).
		/// </summary>
		public bool AddElementProperties<T>(string elementName, List<string> propertyNames, List<T> values, ref string errorMessage)
		{
			values ??= new List<T>();
			int properties = propertyNames?.Count ?? 0;
			if (properties == 0 || values.Count % properties != 0)
			{
				errorMessage = $"PLY element {elementName} needs a value for each of its {properties} properties in every entry.";
				return false;
			}
			int count = values.Count / properties;
			for (int i = 0; i < properties; i++)
			{
				var own = Enumerable.Range(0, count).Select(entry => values[entry * properties + i]).ToList();
				if (!AddProperty(elementName, count, new Property { Name = propertyNames[i], Type = typeof(T), Values = own }, ref errorMessage))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Declares a property of count entries whose values the caller writes after WriteData.
		/// </summary>
		public bool AddFalseElementProperties<T>(string elementName, string propertyName, int count, ref string errorMessage)
		{
			return AddProperty(elementName, count, new Property { Name = propertyName, Type = typeof(T) }, ref errorMessage);
		}

		/// <summary>
		/// Declares a list property (a count of countType, then that many T values per entry) whose
		/// values the caller writes after WriteData.
		/// </summary>
		public bool AddFalseListPropertyToElement<T>(string elementName, string propertyName, int count, Type countType, ref string errorMessage)
		{
			return AddProperty(elementName, count, new Property { Name = propertyName, Type = typeof(T), ListCountType = countType }, ref errorMessage);
		}

		public bool RemoveElement(string elementName, ref string errorMessage)
		{
			var element = Find(elementName);
			if (element == null)
			{
				errorMessage = $"The PLY file has no element {elementName}.";
				return false;
			}
			m_Elements.Remove(element);
			return true;
		}

		public void WriteHeader(BinaryWriter writer)
		{
			var header = new StringBuilder();
			header.Append("ply\n").Append($"format {s_Format} 1.0\n");
			foreach (var element in m_Elements)
			{
				header.Append($"element {element.Name} {element.Count}\n");
				foreach (var property in element.Properties)
				{
					header.Append(property.ListCountType == null
						? $"property {NameOf(property.Type)} {property.Name}\n"
						: $"property list {NameOf(property.ListCountType)} {NameOf(property.Type)} {property.Name}\n");
				}
			}
			header.Append("end_header\n");
			writer.Write(Encoding.ASCII.GetBytes(header.ToString()));
		}

		/// <summary>
		/// Writes the values of the elements that hold them, entry by entry in header order.
		/// </summary>
		public void WriteData(BinaryWriter writer)
		{
			foreach (var element in m_Elements.Where(e => e.HasData && e.Properties.All(p => p.ListCountType == null)))
			{
				for (int i = 0; i < element.Count; i++)
				{
					foreach (var property in element.Properties)
						writer.WriteDataType(property.Values[i]);
				}
			}
		}

		/// <summary>
		/// Asks for the values of a property to be added to values when the data is read. An element
		/// the file does not have is left out (values stays empty); a property missing from an element
		/// it has is an error.
		/// </summary>
		public bool ConfigureReadOfPropertiesFromElement<T>(string elementName, string propertyName, List<T> values, ref string errorMessage)
		{
			return ConfigureRead(elementName, new List<string> { propertyName }, values, out errorMessage);
		}

		/// <summary>
		/// As for one property, with each entry's properties added to values in turn.
		/// </summary>
		public bool ConfigureReadOfPropertiesFromElement<T>(string elementName, List<string> propertyNames, List<T> values, out string errorMessage)
		{
			return ConfigureRead(elementName, propertyNames, values, out errorMessage);
		}

		private bool ConfigureRead<T>(string elementName, List<string> propertyNames, List<T> values, out string errorMessage)
		{
			errorMessage = string.Empty;
			var element = Find(elementName);
			if (element == null)
				return true;
			if (NameOf(typeof(T)) == null || values == null || propertyNames == null)
			{
				errorMessage = $"PLY element {elementName} cannot be read into a list of {typeof(T).Name}.";
				return false;
			}
			var properties = new List<Property>();
			foreach (var name in propertyNames)
			{
				var property = element.Properties.FirstOrDefault(p => p.Name == name);
				if (property == null)
				{
					errorMessage = $"PLY element {elementName} has no property {name}.";
					return false;
				}
				properties.Add(property);
			}
			foreach (var property in properties)
				property.Target = values;
			return true;
		}

		public bool ReadRequestedData(ref string errorMessage)
		{
			using (var reader = new BinaryReader(m_Stream, Encoding.ASCII, leaveOpen: true))
				return ReadRequestedData(reader, ref errorMessage);
		}

		/// <summary>
		/// Reads the elements in file order up to the last one asked for, adding the values asked for
		/// to their lists; the reader is left just after that element.
		/// </summary>
		public bool ReadRequestedData(BinaryReader reader, ref string errorMessage)
		{
			if (!string.IsNullOrEmpty(HeaderReadError))
			{
				errorMessage = HeaderReadError;
				return false;
			}
			int last = m_Elements.FindLastIndex(e => e.IsRequested);
			try
			{
				for (int e = 0; e <= last; e++)
				{
					var element = m_Elements[e];
					for (int i = 0; i < element.Count; i++)
					{
						foreach (var property in element.Properties)
						{
							int items = property.ListCountType == null ? 1 : Convert.ToInt32(reader.ReadDataType(property.ListCountType));
							for (int j = 0; j < items; j++)
							{
								object value = reader.ReadDataType(property.Type);
								if (property.Target != null)
									property.Target.Add(Convert.ChangeType(value, property.Target.GetType().GetGenericArguments().FirstOrDefault() ?? property.Type));
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				errorMessage = "Error reading the PLY file data: " + ex.Message;
				return false;
			}
			return true;
		}
	}
}
