// Stand-in for Godot's source generator: for each [Signal] delegate XEventHandler nested in a
// partial class, the event X and the StringName SignalName.X.
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;

namespace Godot.SourceGenerators
{
	[Generator]
	public class SignalGenerator : IIncrementalGenerator
	{
		private const string Suffix = "EventHandler";

		public void Initialize(IncrementalGeneratorInitializationContext context)
		{
			var signals = context.SyntaxProvider.ForAttributeWithMetadataName("Godot.SignalAttribute",
				(node, _) => true, (attributed, _) => (INamedTypeSymbol)attributed.TargetSymbol);
			context.RegisterSourceOutput(signals.Collect(), (output, delegates) =>
			{
				foreach (var owner in delegates.Where(d => d.Name.EndsWith(Suffix)).GroupBy(d => d.ContainingType, SymbolEqualityComparer.Default))
				{
					var type = (INamedTypeSymbol)owner.Key;
					var names = owner.Select(d => d.Name.Substring(0, d.Name.Length - Suffix.Length)).ToList();
					var source = new StringBuilder();
					if (!type.ContainingNamespace.IsGlobalNamespace)
						source.AppendLine($"namespace {type.ContainingNamespace.ToDisplayString()};");
					source.AppendLine($"partial class {type.Name}").AppendLine("{");
					foreach (var name in names)
						source.AppendLine($"\tpublic event {name}{Suffix} {name};");
					// This SignalName derives from nothing, whereas Godot's generated SignalName
					// derives from the base class's, so here inherited signal names are not
					// reachable through it.
					source.AppendLine("\tpublic class SignalName").AppendLine("\t{");
					foreach (var name in names)
						source.AppendLine($"\t\tpublic static readonly global::Godot.StringName {name} = \"{name}\";");
					source.AppendLine("\t}").AppendLine("}");
					output.AddSource($"{type.ToDisplayString()}.Signals.g.cs", source.ToString());
				}
			});
		}
	}
}
