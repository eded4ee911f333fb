/*
 * Drives protocol steps. An ElegibleAction offers options, and NextAction picks the step of the
 * first Commiting whose inputables hold the whole selection, giving null when none does. The tests
 * walk the general protocol, recording each step as an ActionResult. They also search its step
 * graph by name and convert a ProtocolResultOld keyed by 'protocol|action' into a ProtocolResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORDABEX.Core.Entities.Detached;
using TORDABEX.DataLogic;
using Xunit;

namespace TORDABEX.Tests.Core
{
    public class ProtocolTests
    {
        /// <summary>
        /// Turns option values into the selection list NextAction expects.
        /// </summary>
        private static List<string> Choose(params string[] values)
        {
            return values.ToList();
        }

        [Fact]
        public void OperatorWalksTheGeneralProtocolAndItsAnswersAreRecordedInOrder()
        {
            Protocol protocol = Mocks.ProtocoloGeneral();
            var result = new ProtocolResult { ProtocolName = protocol.Name, User = "ana" };
            var walked = new List<string>();
            ElegibleAction action = protocol.Action;
            // Each choice records the selected option of the current step and moves to the step it
            // leads to; the walk revisits ContactarResponsables, so the graph has a cycle.
            foreach (string choice in new[] { "intrusion", "noresponde", "critico", "contactado" })
            {
                walked.Add(action.Name);
                // Only the first option with that value is kept, and stamps are one minute apart.
                result.Records.Add(new ActionResult(action, action.Options.Where(o => o.Value == choice).Take(1).ToList()) { RecordStamp = new DateTime(2024, 1, 1).AddMinutes(walked.Count) });
                action = action.NextAction(Choose(choice));
            }

            Assert.Equal(new[] { "Comprobar", "ContactarResponsables", "LlamarPolicia", "ContactarResponsables" }, walked);
            // After 'contactado' there is no next step.
            Assert.Null(action);
            // StringedRecords joins each record as ' >> title: {captions}'.
            Assert.StartsWith(" >> Comprobación visual de la notificación: {Intrusión detectada} >> Contactar con responsables", result.StringedRecords);
            Assert.EndsWith("Contactar con la policia: {No se ha podido llamar} >> Contactar con responsables de seguridad de la instalación: {Contactado}", result.StringedRecords);
        }

        [Fact]
        public void CommitingsAcceptOnlySelectionsInsideTheirInputablesAndTheFirstOneWins()
        {
            ElegibleAction check = Mocks.ProtocoloGeneral().Action;
            // A Commiting built from an action alone, with no inputables, accepts any selection.
            var anything = new Commiting(check);

            Assert.Equal("ContactarSAT", check.NextAction(Choose("desconexion", "nosepuede")).Name);
            Assert.Equal("ContactarResponsables", check.NextAction(Choose("noidentificable")).Name);
            Assert.Null(check.NextAction(Choose("falsa")));
            Assert.Null(check.NextAction(Choose("intrusion", "nosepuede")));         // no commiting holds both
            Assert.Equal("ContactarSAT", check.NextAction(Choose()).Name);           // empty selection: the first
            Assert.Same(check, anything.Commits(Choose("whatever")));
        }

        [Fact]
        public void FindActionSearchesTheStepGraphThroughItsCycles()
        {
            ElegibleAction check = Mocks.ProtocoloGeneral().Action;

            // The step is found by Name and returned with its Title, two moves away across the
            // cycles.
            Assert.Equal("Contactar con la policia", check.FindAction("LlamarPolicia", new List<string>()).Title);
            // A name not in the graph gives null.
            Assert.Null(check.FindAction("Bomberos", new List<string>()));
        }

        [Fact]
        public void OldRecordBecomesANewResultUnderTheProtocolsActions()
        {
            var alert = new ElegibleAction("alert", "Check the alert");
            var call = new ElegibleAction("Call", "Call the police");
            alert.Commitings.Add(new Commiting(call));
            var protocol = new Protocol { Name = "Alarm", Action = alert };
            // Old records map 'protocol|action' keys to the selected options.
            var old = new ProtocolResultOld
            {
                ProtocolName = "Alarm",
                User = "ana",
                Reason = "drill",
                Observations = "none",
                RecordDate = new DateTime(2023, 5, 1, 10, 0, 0, DateTimeKind.Utc),
                Records =
                {
                    { "Alarm|alert", new List<ElegibleOption> { new ElegibleOption("Real", "real") } },
                    { "Alarm|Call", new List<ElegibleOption> { new ElegibleOption("Done", "done") } },
                    { "Alarm|Unknown", new List<ElegibleOption>() }
                }
            };

            // AsNew keeps only keys whose action exists in the protocol, so Unknown is dropped.
            ProtocolResult converted = old.AsNew(protocol);

            // The old text still lists Unknown, with empty braces.
            Assert.Equal(" >> alert: {Real} >> Call: {Done} >> Unknown: {}", old.StringedRecords);
            Assert.Equal(new[] { "alert", "Call" }, converted.Records.Select(r => r.Name));
            Assert.Equal(new[] { "Real" }, converted.Records[0].Selections.Select(s => s.Caption));
            // ToString puts name, the ISO-formatted date, user, reason, records and observations
            // each in brackets, separated by semicolons.
            Assert.Equal("[Alarm];[2023-05-01T10:00:00];[ana];[drill];[" + converted.StringedRecords + "];[none]", converted.ToString());
        }
    }
}
