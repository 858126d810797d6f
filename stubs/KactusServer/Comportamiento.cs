// Stand-in for the Kactus application server: mends two gaps of Mono's WCF so that KBeIncop's .NET
// client reads its replies and faults. Mono's formatter leaves ServiceKnownType out, so each part is
// read and written here with object[] as a known type; Mono's faults carry no RelatesTo and hide the
// reason, so the fault is built here from the exception's message.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace KactusServer
{
    class Comportamiento : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }

        public void Validate(ServiceEndpoint endpoint) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
                endpointDispatcher.DispatchRuntime.Operations[operacion.Name].Formatter = new Formateador(operacion);
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new ManejadorErrores());
        }
    }

    class Formateador : IDispatchMessageFormatter
    {
        private readonly OperationDescription operacion;

        public Formateador(OperationDescription operacion)
        {
            this.operacion = operacion;
        }

        private static DataContractSerializer Serializador(MessagePartDescription parte)
        {
            return new DataContractSerializer(parte.Type, parte.Name, parte.Namespace, new[] { typeof(object[]) });
        }

        // Mono pasa las entradas en el orden de las partes de la solicitud.
        public void DeserializeRequest(Message message, object[] parameters)
        {
            MessageBodyDescription cuerpo = operacion.Messages[0].Body;
            XmlDictionaryReader lector = message.GetReaderAtBodyContents();
            lector.ReadStartElement(cuerpo.WrapperName, cuerpo.WrapperNamespace);
            for (int i = 0; i < cuerpo.Parts.Count; i++)
                parameters[i] = Serializador(cuerpo.Parts[i]).ReadObject(lector);
        }

        // Mono pasa los valores out y ref en el orden de las partes de la respuesta.
        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return Message.CreateMessage(messageVersion, operacion.Messages[1].Action, new Cuerpo(operacion.Messages[1].Body, parameters, result));
        }

        class Cuerpo : BodyWriter
        {
            private readonly MessageBodyDescription cuerpo;
            private readonly object[] parametros;
            private readonly object resultado;

            public Cuerpo(MessageBodyDescription cuerpo, object[] parametros, object resultado) : base(true)
            {
                this.cuerpo = cuerpo;
                this.parametros = parametros;
                this.resultado = resultado;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter escritor)
            {
                escritor.WriteStartElement(cuerpo.WrapperName, cuerpo.WrapperNamespace);
                if (cuerpo.ReturnValue != null && cuerpo.ReturnValue.Type != typeof(void))
                    Serializador(cuerpo.ReturnValue).WriteObject(escritor, resultado);
                for (int i = 0; i < cuerpo.Parts.Count; i++)
                    Serializador(cuerpo.Parts[i]).WriteObject(escritor, parametros[i]);
                escritor.WriteEndElement();
            }
        }
    }

    class ManejadorErrores : IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            FaultCode codigo = error is FaultException ? FaultCode.CreateSenderFaultCode(null) : FaultCode.CreateReceiverFaultCode(null);
            fault = Message.CreateMessage(version, MessageFault.CreateFault(codigo, error.Message), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
