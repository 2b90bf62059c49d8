using log4net;
using Peldevio.ApplicationFramework.Common;
using Peldevio.ApplicationFramework.Interfaces.TestAutomationFX;
using Peldevio.ApplicationFramework.Tools.RunTimeTestAutomationFX;
using Peldevio.ApplicationFramework.Tools.Test;
using System;
using System.ServiceModel;

namespace Peldevio.ApplicationFramework.Tools.RunTimeFXTestTool
{
    /// <summary>
    /// Hosts one WCF service per test API area, opened only while test automation is active, so
    /// tests can query the running project from outside.
    /// </summary>
    public class RunTimeTestToolFX : ToolBase
    {

        private static readonly ILog m_Log = LogManager.GetLogger(typeof(RunTimeTestToolFX));
        
        //Hosts for opening TestAPi Services
        private ServiceHost m_DynamicsTestAPIServiceFXHost = null;
        private ServiceHost m_RecipeTestAPIServiceFXHost = null;
        private ServiceHost m_SchedulerTestAPIServiceFXHost = null;
        private ServiceHost m_SecurityTestAPIServiceFXHost = null;
        private ServiceHost m_SymbolTestAPIServiceFXHost = null;

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public RunTimeTestToolFX()
        {
        }


        /// <summary>
        /// Initialization
        /// </summary>
        protected override void Init()
        {
            Name = "RunTimeTestToolFX";
            base.Init();
        }

        /// <summary>
        /// Opens Test API Hosts
        /// </summary>
        protected override void Run()
        {
            base.Run();

            // Without an active test API no host is created, so every host field stays null and
            // Stop has nothing to close.
            if (!TestApi.IsTestApiActive)
                return;


            // Hosts open in sequence; if one address is already taken, the hosts opened before it
            // stay open and the later ones are never created.
            try
            {
                m_DynamicsTestAPIServiceFXHost= new ServiceHost(typeof(DynamicsTestAPIServiceFX));
                m_DynamicsTestAPIServiceFXHost.Open();


                m_RecipeTestAPIServiceFXHost = new ServiceHost(typeof(RecipeTestAPIServiceFX));
                m_RecipeTestAPIServiceFXHost.Open();


                m_SchedulerTestAPIServiceFXHost = new ServiceHost(typeof(SchedulerTestAPIServiceFX));
                m_SchedulerTestAPIServiceFXHost.Open();


                m_SecurityTestAPIServiceFXHost = new ServiceHost(typeof(SecurityTestAPIServiceFX));
                m_SecurityTestAPIServiceFXHost.Open();


                m_SymbolTestAPIServiceFXHost = new ServiceHost(typeof(SymbolTestAPIServiceFX));
                m_SymbolTestAPIServiceFXHost.Open();
            }
            catch (AddressAlreadyInUseException ex)
            {
                m_Log.Error("Unable to open test api service.", ex);
            }
        }
        /// <summary>
        /// Close Test API services
        /// </summary>
        protected override void Stop()
        {
            // Each host is closed only if it was created, which covers a Run that returned early
            // or stopped at a busy address. Each close waits up to one second; the host left
            // faulted by a busy address is aborted.
            base.Stop();


            if (m_RecipeTestAPIServiceFXHost != null)
                CloseHost(m_RecipeTestAPIServiceFXHost);
            if (m_DynamicsTestAPIServiceFXHost != null)
                CloseHost(m_DynamicsTestAPIServiceFXHost);
            if (m_SecurityTestAPIServiceFXHost != null)
                CloseHost(m_SecurityTestAPIServiceFXHost);
            if (m_SymbolTestAPIServiceFXHost != null)
                CloseHost(m_SymbolTestAPIServiceFXHost);
            if (m_SchedulerTestAPIServiceFXHost != null)
                CloseHost(m_SchedulerTestAPIServiceFXHost);
        }

        /// <summary>
        /// Closing a faulted host throws, which would leave the hosts after it open, so a faulted
        /// host is aborted instead.
        /// </summary>
        private static void CloseHost(ServiceHost host)
        {
            if (host.State == CommunicationState.Faulted)
                host.Abort();
            else
                host.Close(TimeSpan.FromSeconds(1));
        }


    }
}
