// Stand-in for WebOperationContext.CreateTextResponse, which every reference assembly declares and
// Mono's runtime lacks. Built against Mono's own assemblies, the operations' calls bind to this
// extension method. Mono's WebMessageEncoder writes a body as it is only for its internal
// RawMessage marked with WebContentFormat.Raw, so the text goes out in one of those.
using System.IO;
using System.Reflection;
using System.ServiceModel.Channels;
using System.Text;

namespace System.ServiceModel.Web
{
    public static class WebOperationContextExtensions
    {
        public static Message CreateTextResponse(this WebOperationContext context, string text, string contentType, Encoding encoding)
        {
            Type raw = typeof(WebOperationContext).Assembly.GetType("System.ServiceModel.Dispatcher.WebMessageFormatter+RawMessage");
            Message message = (Message)Activator.CreateInstance(raw, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { new MemoryStream(encoding.GetBytes(text)) }, null);
            message.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Raw));
            context.OutgoingResponse.ContentType = contentType;
            return message;
        }
    }
}
