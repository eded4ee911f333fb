/*
 * Builds sample in-memory data: a branching response protocol for an alarm notification, and a
 * nested key/value tree describing a person and their children. In the protocol, each
 * ElegibleAction holds labelled options, each with a short key, plus a list of Commitings. Each
 * Commiting pairs a follow-up action with the option keys listed for it, and the Protocol's root
 * action is the first check. The tree uses Generic objects as nodes and plain lists for repeated
 * children.
 */
using System;
using System.Collections.Generic;
using TORDABEX.Core;
using TORDABEX.Core.Entities;
using TORDABEX.Core.Entities.DataLogic;
using TORDABEX.Core.Entities.Detached;
using TORDABEX.Common.Entities;

namespace TORDABEX.DataLogic
{
    public class Mocks
    {
        /// <summary>
        /// The actions are created first and wired afterwards because their links refer to one
        /// another, including back-references. The resulting graph is therefore cyclic, and a walk
        /// over Commitings can revisit nodes.
        /// </summary>
        public static Protocol ProtocoloGeneral()
        {
            var alerta = new ElegibleAction("Comprobar", "Comprobación visual de la notificación");
            var comunicacion = new ElegibleAction("ContactarResponsables", "Contactar con responsables de seguridad de la instalación", "--> Pedro: 600 00 00 01 --> Andrés: 600 00 00 02");
            var contactarSAT = new ElegibleAction("ContactarSAT", "Contactar con servicio técnico", "--> Juan: juan.perez@soporte.example 600 00 00 03 ");

            alerta.Options.Add(new ElegibleOption("Falsa alarma", "falsa"));
            alerta.Options.Add(new ElegibleOption("No se han recibido imágenes", "nosepuede"));
            alerta.Options.Add(new ElegibleOption("Sistema desconectado", "desconexion"));
            alerta.Options.Add(new ElegibleOption("Intrusión detectada", "intrusion"));
            alerta.Options.Add(new ElegibleOption("Animal, persona u objeto no identificable", "noidentificable"));
            // Each of these Commitings lists two keys. 'nosepuede' and 'desconexion' go with the
            // technical-support action, while 'intrusion' and 'noidentificable' go with the
            // contact action. 'falsa' appears in no Commiting.
            alerta.Commitings.Add(new Commiting(contactarSAT, new Listable<string>(new string[] { "nosepuede", "desconexion" })));
            alerta.Commitings.Add(new Commiting(comunicacion, new Listable<string>(new string[] { "intrusion", "noidentificable" })));

            comunicacion.Options.Add(new ElegibleOption("No responde al teléfono", "noresponde"));
            comunicacion.Options.Add(new ElegibleOption("No se ha podido llamar", "fallo"));
            comunicacion.Options.Add(new ElegibleOption("Contactado", "contactado"));
            var llamarPolicia = new ElegibleAction("LlamarPolicia", "Contactar con la policia", "Atención seguridad ciudadana (600 00 00 04) código de operador TORDABEX-555");
            comunicacion.Commitings.Add(new Commiting(llamarPolicia, new Listable<string>(new string[] { "fallo", "noresponde" })));

            contactarSAT.Options.Add(new ElegibleOption("Contactado por teléfono", "contactado"));
            contactarSAT.Options.Add(new ElegibleOption("No se ha podido llamar", "fallo"));
            // Two labels share the key 'contactado', so both map to the same outcome.
            contactarSAT.Options.Add(new ElegibleOption("Contactado por e-mail", "contactado"));
            // The technical-support action lists itself for 'fallo', which loops back to the same
            // step.
            contactarSAT.Commitings.Add(new Commiting(contactarSAT, new Listable<string>(new string[] { "fallo" })));

            llamarPolicia.Options.Add(new ElegibleOption("No se ha podido llamar", "critico"));
            llamarPolicia.Options.Add(new ElegibleOption("No procede llamar", "noprocede"));
            llamarPolicia.Options.Add(new ElegibleOption("Contactado", "contatado"));
            // Three different labels share 'critico', the key that the next Commiting pairs with
            // the contact action again, closing a cycle between these two actions.
            llamarPolicia.Options.Add(new ElegibleOption("No contestan", "critico"));
            llamarPolicia.Options.Add(new ElegibleOption("No aceptan código de operador", "critico"));
            llamarPolicia.Commitings.Add(new Commiting(comunicacion, new Listable<string>(new string[] { "critico" })));

            // Only the root action is assigned here; the other actions are reachable through
            // Commitings.
            var protocol = new Protocol();
            protocol.Action = alerta;
            protocol.AssociatedTags.Add("general");
            protocol.Name = "General";
            protocol.Subject = "Protocolo de actuación general";
            return protocol;
        }
        /// <summary>
        /// Builds a two-level sample tree with string and numeric leaves, a nested Generic under
        /// 'Otros datos', and under 'Hijos' a list holding one Generic per child.
        /// </summary>
        public static Generic TreeJson()
        {
            Generic props = new Generic();
            props.Add("Nombre", "Juan");
            props.Add("Apellidos", "Pérez Gómez");
            Generic others = new Generic();
            others.Add("Altura", 170);
            others.Add("Peso", 70);
            {
                System.Collections.Generic.List<object> sons = new System.Collections.Generic.List<object>();
                Generic son1 = new Generic();
                son1.Add("Nombre", "Juanito");
                son1.Add("Apellidos", "Pérez López");
                Generic otherson1 = new Generic();
                otherson1.Add("Altura", 70);
                otherson1.Add("Peso", 7);
                otherson1.Add("Hijos", new System.Collections.Generic.List<object>());    // empty generic must be  created with a <list>
                son1.Add("Otros datos", otherson1);
                sons.Add(son1);

                Generic son2 = new Generic();
                son2.Add("Nombre", "Lucía");
                son2.Add("Apellidos", "Pérez López");
                Generic otherson2 = new Generic();
                otherson2.Add("Altura", 90);
                otherson2.Add("Peso", 12);
                otherson2.Add("Hijos", new System.Collections.Generic.List<object>());    //empty generic must be  created with a <list>
                son2.Add("Otros datos", otherson2);
                sons.Add(son2);

                others.Add("Hijos" , sons);
            }
            props.Add("Otros datos", others);

            return props;
        }
    }
}
