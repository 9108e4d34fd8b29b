/*
 * Loads a list of named phone networks from the configuration file and exposes it as an array,
 * with lookups by name and by number. When no networks are stored, it first writes four default
 * entries. A nested enumerator walks the loaded array so that foreach works over the collection.
 */
using System.Collections;
using System.Windows.Forms;

namespace DalleRex.CommonData
{
    public class NetworkConfig : IEnumerable
    {
        /// <summary>
        /// An immutable name and number pair; Text exposes the same name(number) string that
        /// ToString builds.
        /// </summary>
        public class Network
        {
            string m_Name;
            string m_Number;

            public Network(string name, string number)
            {
                m_Name = name;
                m_Number = number;
            }

            public string Name { get { return m_Name; } }
            public string PhoneNumber { get { return m_Number; } }

            public override string ToString()
            {
                return string.Format("{0}({1})", m_Name, m_Number);
            }

            public string Text { get { return ToString(); } }
        }

        public class NetEnumerator : IEnumerator
        {
            int nIndex;
            NetworkConfig collection;
            public NetEnumerator(NetworkConfig coll)
            {
                collection = coll;
                // Starts before the first item, so Current is valid only after MoveNext has
                // returned true.
                nIndex = -1;
            }

            public void Reset()
            {
                nIndex = -1;
            }

            public bool MoveNext()
            {
                nIndex++;
                // Returns false once the index passes the end of the array; the enumerator reads
                // its collection's current array on every call.
                return (nIndex < collection.m_Networks.GetLength(0));
            }

            public object Current
            {
                get
                {
                    return (collection.m_Networks[nIndex]);
                }
            }
        }

        const string m_Network = "Network";

        Network[] m_Networks;

        public NetworkConfig()
        {
            // The configuration is read each time an instance is built.
            Load();
        }

        void Load()
        {
            Valmebex.Utilities.ConfigFile config = new Valmebex.Utilities.ConfigFile();
            // A missing or zero Total is treated as having no stored networks.
            int nCount = config.GetInteger(m_Network, "Total", 0);
            if (0 == nCount)
            {
                // The four defaults are stored through SetString and then read back by the loop
                // below like any stored entry.
                config.SetString(NetworkConfig.m_Network, "Total", "4");
                config.SetString(@"Network/Network1", "Name", "02");
                config.SetString(@"Network/Network1", "Number", "00447700900123");

                config.SetString(@"Network/Network2", "Name", "Orange");
                config.SetString(@"Network/Network2", "Number", "00447700900456");

                config.SetString(@"Network/Network3", "Name", "Vodafone");
                config.SetString(@"Network/Network3", "Number", "00447700900789");

                config.SetString(@"Network/Network4", "Name", "T-Mobile");
                config.SetString(@"Network/Network4", "Number", "00447700900123");

                nCount = 4;
            }

            m_Networks = new Network[nCount];
            // Entries are numbered from 1 under paths such as Network/Network1 and stored from
            // index 0; a missing Name or Number reads as an empty string.
            for( int i = 1; i <= nCount; i ++ )
            {
                string path = NetworkConfig.m_Network + @"/Network" + i.ToString();
                string name = config.GetString(path, "Name", "");
                string number = config.GetString(path, "Number", "");

                m_Networks[i - 1] = new Network(name, number);
            }
        }

        public Network[] FindByNumber(string number)
        {
            ArrayList al = new ArrayList();
            // Compares with exact string equality, so numbers must match in format as well as in
            // digits.
            foreach (Network item in this)
            {
                if( item.PhoneNumber == number )
                {
                    al.Add(item);
                }
            }

            // Returns an empty array, never null, when nothing matches.
            Network[] result = new Network[al.Count];
            for( int i = 0; i < al.Count; i ++ )
            {
                result[i] = al[i] as Network;
            }

            return result;
        }

        public Network[] GetNetworks()
        {
            // Returns the stored array itself, so changes to its elements show in this
            // configuration.
            return m_Networks;
        }

        public Network FindByName(string name)
        {
            // Only the first network with exactly this name is returned; the result is null when
            // none matches.
            foreach (Network item in this)
            {
                if( item.Name == name )
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// The strongly typed version serves foreach on NetworkConfig directly; the explicit
        /// interface version hands back the same kind of enumerator.
        /// </summary>
        public NetEnumerator GetEnumerator()
        {
            return new NetEnumerator(this);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
