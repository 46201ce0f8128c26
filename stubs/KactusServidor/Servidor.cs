// Stand-in for the Kactus application server, the program that KNmPlsie talks to over
// WCF net.tcp (contract IKNmPlsieWCF). The real server, with its database and business
// rules, is not rebuilt: this plain server lets every call of KNmPlsie run, each answer
// computed from what the call sent, on a loopback TcpListener with the net.tcp framing
// written by hand (no WCF server is served). Arguments: PORT USUARIO CLAVE SEGUNDOS.
namespace KactusServidor
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;
    using System.Xml;
    using KNmPlsieBD.ServiceReference;

    public class Servidor
    {
        private const string Ns = "http://kactus";
        private static readonly Type[] Conocidos = { typeof(object[]) };

        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]), args[1], args[2], int.Parse(args[3]));
            Thread.Sleep(Timeout.Infinite);
        }

        public static int Iniciar(int puerto, string usuario, string clave, int segundos)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, puerto);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient cliente = listener.AcceptTcpClient();
                    cliente.ReceiveTimeout = segundos * 1000;
                    new Thread(() => Atender(cliente, new Sesion(usuario, clave))) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void Atender(TcpClient cliente, Sesion sesion)
        {
            MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            BufferManager buffers = BufferManager.CreateBufferManager(0, 65536);
            using (cliente)
            using (NetworkStream stream = cliente.GetStream())
            {
                try
                {
                    int tipo;
                    while ((tipo = stream.ReadByte()) != 0x0C)
                    {
                        // preamble: version (2 bytes), mode (1), via (size + bytes), encoding (1)
                        int largo = tipo == 0 ? 2 : tipo == 2 ? LeerTamano(stream) : 1;
                        // This stub reads the preamble's version, mode, via and encoding and drops
                        // them without checks, whereas a WCF net.tcp listener checks them and
                        // answers an unsupported value or unknown via with a fault record.
                        stream.ReadExactly(new byte[largo]);
                    }
                    stream.WriteByte(0x0B);
                    while (stream.ReadByte() == 0x06)
                    {
                        byte[] datos = new byte[LeerTamano(stream)];
                        stream.ReadExactly(datos);
                        Message respuesta = Despachar(encoder.ReadMessage(new ArraySegment<byte>(datos), buffers), sesion);
                        ArraySegment<byte> salida = encoder.WriteMessage(respuesta, 65536, buffers);
                        stream.WriteByte(0x06);
                        EscribirTamano(stream, salida.Count);
                        stream.Write(salida.Array, salida.Offset, salida.Count);
                    }
                    stream.WriteByte(0x07);
                }
                catch (IOException)
                {
                    // the session was idle for longer than the receive timeout, or the client went away
                }
            }
        }

        private static int LeerTamano(Stream stream)
        {
            int valor = 0;
            for (int desplazamiento = 0; ; desplazamiento += 7)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new IOException();
                }
                valor |= (b & 0x7F) << desplazamiento;
                if ((b & 0x80) == 0)
                {
                    return valor;
                }
            }
        }

        private static void EscribirTamano(Stream stream, int valor)
        {
            while (valor >= 0x80)
            {
                stream.WriteByte((byte)(valor | 0x80));
                valor >>= 7;
            }
            stream.WriteByte((byte)valor);
        }

        private static Message Despachar(Message peticion, Sesion sesion)
        {
            Message respuesta;
            try
            {
                // An action with no matching operation makes First throw, so this stub answers
                // with an ordinary Sender fault carrying that exception's message, where a WCF
                // service answers with an ActionNotSupported fault.
                MethodInfo metodo = typeof(IAppServerService).GetMethods().First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == peticion.Headers.Action);
                if (metodo.Name != "ProgramLogin" && sesion.Usuario == null)
                {
                    throw new InvalidOperationException("Sesion no iniciada");
                }
                ParameterInfo[] parametros = metodo.GetParameters();
                object[] valores = new object[parametros.Length];
                XmlDictionaryReader reader = peticion.GetReaderAtBodyContents();
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement(metodo.Name, Ns);
                    foreach (ParameterInfo p in parametros.Where(p => !p.IsOut))
                    {
                        valores[p.Position] = Serializador(p).ReadObject(reader);
                    }
                }
                object resultado = metodo.Invoke(sesion, valores);
                respuesta = Message.CreateMessage(peticion.Version, metodo.GetCustomAttribute<OperationContractAttribute>().ReplyAction, new Cuerpo(metodo, resultado, valores));
            }
            catch (Exception e)
            {
                string motivo = (e is TargetInvocationException ? e.InnerException : e).Message;
                respuesta = Message.CreateMessage(peticion.Version, new FaultCode("Sender"), motivo, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            respuesta.Headers.RelatesTo = peticion.Headers.MessageId;
            return respuesta;
        }

        private static DataContractSerializer Serializador(ParameterInfo p)
        {
            Type tipo = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
            return new DataContractSerializer(tipo, p.Name, Ns, Conocidos);
        }

        private class Cuerpo : BodyWriter
        {
            private MethodInfo metodo;
            private object resultado;
            private object[] valores;

            public Cuerpo(MethodInfo metodo, object resultado, object[] valores) : base(true)
            {
                this.metodo = metodo;
                this.resultado = resultado;
                this.valores = valores;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(metodo.Name + "Response", Ns);
                if (metodo.ReturnType != typeof(void))
                {
                    new DataContractSerializer(metodo.ReturnType, metodo.Name + "Result", Ns, Conocidos).WriteObject(writer, resultado);
                }
                foreach (ParameterInfo p in metodo.GetParameters().Where(p => p.ParameterType.IsByRef))
                {
                    Serializador(p).WriteObject(writer, valores[p.Position]);
                }
                writer.WriteEndElement();
            }
        }
    }
}
