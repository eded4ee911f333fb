/*
 * Ensures the application's own configuration file contains the client settings for a net.tcp
 * subscriptor service, then saves it. A named binding and a client endpoint are each added only
 * when no entry of that name exists. Existing entries are therefore kept unchanged, and repeated
 * calls add nothing. The endpoint refers to the binding through its BindingConfiguration name, so
 * both names must stay identical.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel.Configuration;
using System.ServiceModel;
using TORDABEX.Core;

namespace TORDABEX.Services
{
    public class SubscriptorConfig
    {
        public static void Add()
        {
            // ConfigurationUserLevel.None opens the executable's application-level config file,
            // which the Save call at the end rewrites.
            System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // Retrieve the System.ServiceModel section group.
            System.ServiceModel.Configuration.ServiceModelSectionGroup group = System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(configuration);

            // check net.tcp binding named as needed, add if required
            System.ServiceModel.Configuration.NetTcpBindingCollectionElement nettcp_bindings = group.Bindings.NetTcpBinding;
            // The lookup is by name only, so an existing binding keeps its settings even if they
            // differ from the values below.
            if (nettcp_bindings.ContainsKey("NetTcpBinding_ISubscriptorService") == false) {
                 System.ServiceModel.Configuration.NetTcpBindingElement netTcpBinding = new System.ServiceModel.Configuration.NetTcpBindingElement("NetTcpBinding_ISubscriptorService");
                // Closing may take up to ten minutes; opening, receiving and sending each allow
                // one minute.
                netTcpBinding.CloseTimeout          = new System.TimeSpan(0, 10, 0);
                netTcpBinding.OpenTimeout           = new System.TimeSpan(0,  1, 0);
                netTcpBinding.ReceiveTimeout        = new System.TimeSpan(0,  1, 0);
                netTcpBinding.SendTimeout           = new System.TimeSpan(0,  1, 0);

                // At int.MaxValue, the buffer pool and message size are effectively
                // unbounded.
                netTcpBinding.MaxBufferPoolSize     = int.MaxValue;
                netTcpBinding.MaxReceivedMessageSize= int.MaxValue;

                nettcp_bindings.Bindings.Add(netTcpBinding);
            }

            // check endpoint named as needed, add if required
            ChannelEndpointElementCollection endpoints = group.Client.Endpoints;
            List<string> endpoitNames = new List<string>();
            // The endpoint collection is scanned manually to gather names for the existence check.
            foreach (System.ServiceModel.Configuration.ChannelEndpointElement endpoint in endpoints)
            { endpoitNames.Add(endpoint.Name); }
            if (endpoitNames.Contains("NetTcpBinding_ISubscriptorService") == false)
            {
                System.ServiceModel.Configuration.ChannelEndpointElement serviceEndpoint = new ChannelEndpointElement(new EndpointAddress("net.tcp://tordabex_server/Services/SubscriptorService.svc"), "Subscriptor.ISubscriptorService");
                serviceEndpoint.Name = "NetTcpBinding_ISubscriptorService";
                // Binding selects the built-in net.tcp binding type, and BindingConfiguration
                // picks the named settings added above.
                serviceEndpoint.Binding = "netTcpBinding";
                serviceEndpoint.BindingConfiguration = "NetTcpBinding_ISubscriptorService";
                // Sets the expected service identity as a user principal name.
                serviceEndpoint.Identity.UserPrincipalName.Value = "tordabex_server\\TORDABEX";
                endpoints.Add(serviceEndpoint);
            }

            // save the configuration
            configuration.Save();
        }
    }
}
