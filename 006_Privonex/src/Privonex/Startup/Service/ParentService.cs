/*
 * Holds the three parts that ApiRequest reads to build a request URL: host, service type and
 * method type. The constructor sets the first two. The method type is set separately, so one
 * service object can target different methods.
 */
using Privonex.Startup.Common;
using Privonex.Startup.MyEnum;
using System;
namespace Privonex.Startup.Service
{
    public class ParentService
    {
        private String host;
        private EServiceType serviceType;
        private EMethodType methodType;
        internal String GetHost()
        {
            return host;
        }
        internal void SetHost(String value)
        {
            host = value;
        }
        internal EServiceType GetServiceType()
        {
            return serviceType;
        }
        internal void SetServiceType(EServiceType value)
        {
            serviceType = value;
        }
        internal EMethodType GetMethodType()
        {
            return methodType;
        }
        internal void SetMethodType(EMethodType value)
        {
            methodType = value;
        }
        /// <summary>
        /// methodType keeps its enum default until SetMethodType is called, so subclasses must set
        /// it before building an ApiRequest.
        /// </summary>
        internal ParentService(String aHost, EServiceType aServiceType)
        {
            SetHost(aHost);
            SetServiceType(aServiceType);
        }
    }
}
