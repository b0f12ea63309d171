/*
 * Keeps one module context per context type and forwards each TickUpdate to the contexts that
 * implement IUnityUpdateContext. Its constructor also adds a certificate check to
 * ServicePointManager, which is process-wide, so every instance adds one more handler.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace DalleMex.Common
{
    public abstract class CommonApplication : IUnityUpdateContext
    {
        private readonly Dictionary<Type, ModuleContext> _contextMap;

        protected CommonApplication()
        {
            ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidationCallback;
            _contextMap = new Dictionary<Type, ModuleContext>();
        }

        /// <summary>
        /// A second AddContext for the same type replaces the map entry without disposing the
        /// earlier context.
        /// </summary>
        public T AddContext<T>() where T : ModuleContext, new()
        {
            T context = new T();
            PixelUnityBehavior<T>.Inject(context);
            context.Inject(this);
            _contextMap[typeof(T)] = context;

            return context;
        }

        public T GetContext<T>() where T : ModuleContext
        {
            // The dictionary indexer throws KeyNotFoundException when no context of this type was
            // added.
            return _contextMap[typeof(T)] as T;
        }

        public void DisposeContext<T>() where T : ModuleContext
        {
            Type contextType = typeof (T);
            if (_contextMap.ContainsKey(contextType))
            {
                _contextMap[contextType].Dispose();
                _contextMap.Remove(contextType);
            }
        }

        public void TickUpdate()
        {
            // Adding or disposing a context from inside a context's TickUpdate changes the map
            // during enumeration and throws InvalidOperationException.
            foreach (ModuleContext moduleContext in _contextMap.Values)
            {
                if (moduleContext is IUnityUpdateContext)
                {
                    (moduleContext as IUnityUpdateContext).TickUpdate();
                }
            }
        }

        /// <summary>
        /// Accepts a certificate with no policy errors. It rejects a name mismatch, a missing
        /// certificate, or a null or empty chain. Otherwise it rebuilds the chain with online
        /// revocation checks for each status other than RevocationStatusUnknown, and fails if any
        /// rebuild fails. A chain whose statuses are all RevocationStatusUnknown is accepted.
        /// </summary>
        private bool RemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;
            // If there are errors in the certificate chain,
            // look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0
                    || chain == null || chain.ChainStatus.Length == 0)
                {
                    return false;
                }

                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (
                        chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown
                        )
                    {
                        chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                        // The online revocation lookup waits at most one minute.
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags =
                            X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown |
                            X509VerificationFlags.IgnoreCtlSignerRevocationUnknown |
                            X509VerificationFlags.IgnoreEndRevocationUnknown |
                            X509VerificationFlags.IgnoreRootRevocationUnknown;
                        bool chainIsValid = chain.Build((X509Certificate2)certificate);
                        if (!chainIsValid)
                        {
                            isOk = false;
                        }
                    }
                }
            }
            return isOk;
        }
    }
}
