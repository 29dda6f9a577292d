/*
 * Tests the simulation configurations of an assembly document: adding, activating and removing
 * them with undo and redo, merging into an earlier undo step, refused changes, disabled entities
 * and analysis types per configuration, cloning, template reading, solver defaults, the
 * configuration-modified event, and the scenario map. Each test starts from TestHost.NewAssembly,
 * whose active configuration is named General; NewConfig calls InitializeConfig to give a new
 * configuration its name and solver defaults.
 */
using System.Linq;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using IXRANEX.Managed.DAFUL.History;
using IXRANEX.Managed.Simulation;
using Xunit;

namespace VMAppCore.Tests
{
	/// <summary>Extra data a plug-in hangs on a configuration.</summary>
	public class SolverExtra : SimulationConfigurationExtraBase
	{
		/// <summary>
		/// A single value, so a clone can be checked for carrying its extras.
		/// </summary>
		public int Level { get; set; }
	}

	public class ConfigurationTests
	{
		private static Configuration NewConfig(string strName)
		{
			Configuration config = new Configuration();
			config.InitializeConfig(strName);
			return config;
		}

		private static SolidBody ImportBox(SubSystemDocument doc)
		{
			doc.ImportCAD(TestHost.Boxes("b1 1 1 1 0 0 0"));
			// The imported box is the only body in the Body category, so Single picks it.
			return doc["Body"].OfType<SolidBody>().Single();
		}

		[Fact]
		public void ConfigurationsAddActivateRemoveAndUndo()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			Configuration general = doc.ActiveSimulationConfiguration;
			Configuration second = NewConfig("Second");

			Assert.True(doc.AddConfiguration(second));
			doc.ActiveSimulationConfiguration = second;
			// Adding, activating and removing make three undo steps, undone one by one below.
			Assert.True(doc.RemoveConfiguration(general));
			Assert.Equal(new[] { second }, doc.Configurations);

			// each undo step refreshes the whole navigator once
			int nRefresh = 0;
			doc.OnChildUpdatedAll += (s, e) => nRefresh++;
			doc.HistoryManager.Undo();
			// Undoing the removal puts general back at its first place in the list.
			Assert.Equal(new[] { general, second }, doc.Configurations);
			Assert.Equal(1, nRefresh);
			doc.HistoryManager.Undo();
			Assert.Same(general, doc.ActiveSimulationConfiguration);
			Assert.Equal(2, nRefresh);
			doc.HistoryManager.Undo();
			Assert.Equal(new[] { general }, doc.Configurations);

			doc.HistoryManager.Redo();
			doc.HistoryManager.Redo();
			doc.HistoryManager.Redo();
			Assert.Equal(new[] { second }, doc.Configurations);
			Assert.Same(second, doc.ActiveSimulationConfiguration);

			// also when the configuration add-on is registered after the navigator add-on
			doc.HistoryManager.RegisterAddon(new IXRANEX.Managed.History.UpdateSimulationConfigurationAddon());
			// General, removed again by the redo, is added back to make a fresh undo step for
			// counting refreshes.
			doc.AddConfiguration(general);
			nRefresh = 0;
			doc.HistoryManager.Undo();
			Assert.Equal(1, nRefresh);
		}

		/// <summary>
		/// Its IsHistoryMerge is true, so the work done by Action inside Execute should join the
		/// previous undo step.
		/// </summary>
		private class MergedOperation : IXRANEX.Managed.Operation.OperationBase
		{
			public System.Action Action;

			public override bool IsHistoryMerge
			{
				get { return true; }
			}

			public override void Execute()
			{
				Action();
			}
		}

		[Fact]
		public void OperationInAMergedSessionJoinsThePreviousUndoStep()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			Configuration general = doc.ActiveSimulationConfiguration;
			Configuration second = NewConfig("Second");
			Configuration third = NewConfig("Third");
			doc.AddConfiguration(second);
			// The add of third and its activation are expected to merge with the earlier add of
			// second; a single undo then removes both and makes general active again.
			IXRANEX.Managed.Operation.OperationBase.StartSessionAndWait(new MergedOperation
			{
				Action = () =>
				{
					doc.OperationBegin();
					doc.AddConfiguration(third);
					doc.OperationEnd();
					doc.ActiveSimulationConfiguration = third;
				}
			});

			doc.HistoryManager.Undo();
			Assert.Equal(new[] { general }, doc.Configurations);
			Assert.Same(general, doc.ActiveSimulationConfiguration);
		}

		[Fact]
		public void AddAndRemoveRefuseWhatCannotChange()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			Configuration general = doc.ActiveSimulationConfiguration;
			// Adding a configuration already in the list and removing one not in it both return
			// false, and setting the active configuration to null is ignored.
			Assert.False(doc.AddConfiguration(general));
			Assert.False(doc.RemoveConfiguration(NewConfig("Other")));
			doc.ActiveSimulationConfiguration = null;
			Assert.Same(general, doc.ActiveSimulationConfiguration);

			// the document keeps its active configuration even when it is taken out of the list
			Assert.True(doc.RemoveConfiguration(general));
			// Removing the last configuration leaves Configurations null, not an empty list.
			Assert.Null(doc.Configurations);
			Assert.Same(general, doc.ActiveSimulationConfiguration);
		}

		[Fact]
		public void DisabledEntityIsDisabledOnlyInItsConfiguration()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody body = ImportBox(doc);
			Configuration general = doc.ActiveSimulationConfiguration;
			Configuration second = NewConfig("Second");
			doc.AddConfiguration(second);

			// SetEnable records the body in the active configuration's DisableEntities only; the
			// other configurations keep it enabled.
			doc.SetEnable(body, false);
			Assert.False(doc.IsEnabled(body));
			doc.ActiveSimulationConfiguration = second;
			Assert.True(doc.IsEnabled(body));
			Assert.Equal(new ObjectBase[] { body }, general.DisableEntities);
			Assert.Empty(second.DisableEntities);

			// a deleted entity leaves the disable list
			doc.Delete(body);
			Assert.Empty(general.DisableEntities);
		}

		[Fact]
		public void CloneCarriesDisabledEntitiesSolverValuesExtrasAndSettings()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody body = ImportBox(doc);
			Configuration general = doc.ActiveSimulationConfiguration;
			doc.SetEnable(body, false);
			general.StepOfDynamicSimulation = 250;
			general.ParameterOfDynamicAnalysis.MaximumStepSize = 0.5;
			general.ExtraConfigs.Add("Solver", new SolverExtra { Level = 3 });
			body.AnalysisType = BodyAnalysisType.Nodal;

			// The clone takes the new name and copies the step count, the dynamic step size, the
			// extras, the disabled entities and the body's analysis type.
			Configuration copy = general.Clone("Copy");
			doc.AddConfiguration(copy);

			Assert.Equal("Copy", copy.ConfigName);
			Assert.Equal(250u, copy.StepOfDynamicSimulation);
			Assert.Equal(0.5, copy.ParameterOfDynamicAnalysis.MaximumStepSize);
			Assert.Equal(3, ((SolverExtra)copy.ExtraConfigs["Solver"]).Level);
			Assert.Equal(new ObjectBase[] { body }, copy.DisableEntities);
			doc.ActiveSimulationConfiguration = copy;
			Assert.Equal(BodyAnalysisType.Nodal, body.AnalysisType);
			Assert.False(doc.IsEnabled(body));

			// the source keeps its own settings
			body.AnalysisType = BodyAnalysisType.Rigid;
			doc.ActiveSimulationConfiguration = general;
			// Setting Rigid while the copy was active did not touch general, which still holds
			// Nodal.
			Assert.Equal(BodyAnalysisType.Nodal, body.AnalysisType);
		}

		[Fact]
		public void ConfigurationReadFromTemplateForgetsADeletedEntity()
		{
			// the template reader clones the configurations in memory, then drops them
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody body = ImportBox(doc);
			doc.SetEnable(body, false);
			string strPath = TestHost.TempFile(".xml");
			doc.SaveTemplate(strPath);
			// Saving a template of the same document and loading it back should keep the body
			// disabled.
			doc.LoadTemplate(strPath);
			Assert.False(doc.IsEnabled(body));

			doc.Delete(body);
			// Deleting the body after the template load still clears the active configuration's
			// disable list.
			Assert.Empty(doc.ActiveSimulationConfiguration.DisableEntities);
		}

		[Fact]
		public void InitializeConfigSetsSolverDefaults()
		{
			Configuration config = NewConfig("C");
			Assert.Equal(Configuration.Simulation.Dynamic, config.TypeOfSimulation);
			// These are the defaults InitializeConfig sets; 100 is also the step count that the
			// event test expects after undo.
			Assert.Equal(100u, config.StepOfDynamicSimulation);
			Assert.Equal(0.01, config.ParameterOfDynamicAnalysis.MaximumStepSize);
			Assert.Equal(1.0, config.ParameterOfStaticAnalysis.MaximumStepSize);
			Assert.Equal(3, config.AccuracyOfGMS);
		}

		[Fact]
		public void ConfigurationEventUndoesAChangedConfiguration()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody body = ImportBox(doc);
			doc.SetEnable(body, false);
			body.AnalysisType = BodyAnalysisType.Nodal;
			// Registering marks the active configuration as modified, so the next change becomes
			// one undo step. Undoing it restores 100 and keeps the name, the single configuration,
			// the disabled body and the Nodal type.
			ConfigurationEvent.RegisterConfigurationModified(doc.ActiveSimulationConfiguration);
			doc.ActiveSimulationConfiguration.StepOfDynamicSimulation = 500;

			doc.HistoryManager.Undo();
			Assert.Equal(100u, doc.ActiveSimulationConfiguration.StepOfDynamicSimulation);
			Assert.Equal("General", doc.ActiveSimulationConfiguration.ConfigName);
			Assert.Single(doc.Configurations);
			Assert.False(doc.IsEnabled(body));
			Assert.Equal(BodyAnalysisType.Nodal, body.AnalysisType);
			doc.HistoryManager.Redo();
			Assert.Equal(500u, doc.ActiveSimulationConfiguration.StepOfDynamicSimulation);
		}

		[Fact]
		public void ScenarioTargetAndActiveMapWithUndo()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody body = ImportBox(doc);
			Scenario scenario = new Scenario("SS1");
			doc.Add(scenario);
			scenario.EnableTarget = body;

			Assert.False(doc.IsContainSimulationScenarioInMap(scenario));
			Assert.False(doc.GetStateFromActiveSimulationScenarioMap(scenario));
			// GetStateFromActiveSimulationScenarioMap adds a missing scenario with state false, so
			// afterwards the map contains it.
			Assert.True(doc.IsContainSimulationScenarioInMap(scenario));
			doc.SetStateFromActiveSimulationScenarioMap(scenario, true);
			Assert.True(doc.GetStateFromActiveSimulationScenarioMap(scenario));

			// Setting the state is one undo step.
			doc.HistoryManager.Undo();
			Assert.False(doc.GetStateFromActiveSimulationScenarioMap(scenario));
			doc.HistoryManager.Redo();
			Assert.True(doc.GetStateFromActiveSimulationScenarioMap(scenario));

			// the obsolete target of older files is taken as the scenario's target
			Scenario old = new Scenario("SS2");
#pragma warning disable 618
			old._EnableTarget = new Linker<IEnableForSimulationScenario>();
#pragma warning restore 618
			// The obsolete target holds an empty Linker, so EnableTarget reads as null.
			Assert.Null(old.EnableTarget);

			// a deleted scenario leaves the map; a deleted target takes its scenario with it
			doc.Delete(body);
			// Deleting the body also deletes the scenario that targets it, from the
			// SimulationScenario category and from the map.
			Assert.Empty(doc["SimulationScenario"]);
			Assert.False(doc.IsContainSimulationScenarioInMap(scenario));
		}
	}
}
