/*
 * Remoting object that reports the version of the assembly containing CxServerRegistration. The
 * static GetVersion is the calling side: with a co-allocated communicator it reads the version
 * directly, otherwise it sends a GetVersion request over the connection. On the serving side,
 * GetMethodInfo describes that one method and LocalInvoke answers it.
 */
using System;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.Remoting;

namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
    public class CxRegistrationBOA : CxAbstractBOA
    {
        private const string GET_VERSION_METHOD_NAME = "GetVersion";
        
        protected override Type TargetClass
        {
            get { return typeof(CxRegistrationBOA); }
        }

        public CxRegistrationBOA(CxAbstractCommunicator communicator, CxClassReference reference, bool isProxy, string connectionId) : base(communicator, reference, isProxy, connectionId)
        {
        }

        #region Proxy methods

        public static Version GetVersion(CxAbstractCommunicator communicator, string connectionId)
        {
            // The co-allocated path skips the registration check that LocalInvoke applies.
            if ( communicator.IsCoAllocated )
                return GetEntityAssemblyVersion();

            CxRequestMessage request = new CxRequestMessage(typeof(CxRegistrationBOA), GET_VERSION_METHOD_NAME);
            CxResponseMessage response = communicator.Invoke(request, connectionId, 2000);
            // The first out parameter is cast to Version, matching the single value LocalInvoke
            // adds.
            return (Version) response.OutParameters[0];
        }

        #endregion

        #region Server side methods

        public override CxMethodInfo GetMethodInfo(CxRequestMessage request)
        {
            // Any other method name yields null.
            if ( request.TargetMethod == GET_VERSION_METHOD_NAME )
                return new CxMethodInfo(TargetClass, GET_VERSION_METHOD_NAME, true, null, new Type[]{typeof(Version)});
            return null;
        }

        public override CxResponseMessage LocalInvoke(CxRequestMessage request)
        {
            CxResponseMessage response = new CxResponseMessage(request);
            
            if (request.TargetMethod == GET_VERSION_METHOD_NAME)
            {
                if ( !CxServerRegistration.IsServerRegistered )
                    return new CxResponseMessage(request, new ExRegistrationError("Server is not registered"));
                Version protVersion = GetEntityAssemblyVersion();
                response.OutParameters.Add(protVersion);
            }
            else
                throw new Exception("Method " + request.TargetMethod + " not found.");
            return response;
        }

        private static Version GetEntityAssemblyVersion()
        {
            System.Reflection.AssemblyName asban = typeof(DalvoTra.DataGenerator.Entity.CxServerRegistration).Assembly.GetName();
            return asban.Version;
        }

        #endregion
    }
}
