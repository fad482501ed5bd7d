// Stand-in for Polenter SharpSerializer (Polenter.SharpSerializer), which is not served: only the
// members the desktop program calls. It hands the object graph on to a framework serializer:
// BinaryFormatter in binary mode, NetDataContractSerializer (XML) otherwise.
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Polenter.Serialization
{
    public sealed class SharpSerializer
    {
        private readonly IFormatter formatter;

        public SharpSerializer(bool binarySerialization)
        {
            formatter = binarySerialization ? new BinaryFormatter() : (IFormatter)new NetDataContractSerializer();
        }

        public void Serialize(object data, string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                formatter.Serialize(stream, data);
        }

        public object Deserialize(string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                return formatter.Deserialize(stream);
        }
    }
}
