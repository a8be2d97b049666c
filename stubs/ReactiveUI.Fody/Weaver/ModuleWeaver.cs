// Stand-in for ReactiveUI.Fody's weaver: in each class that is a ReactiveUI IReactiveObject, the setter of each
// auto-property marked [Reactive] becomes
//     set => this.RaiseAndSetIfChanged(ref <backing field>, value, "<property name>");
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class ModuleWeaver : BaseModuleWeaver
{
    public override void Execute()
    {
        var reactiveUi = ModuleDefinition.AssemblyResolver.Resolve(ModuleDefinition.AssemblyReferences.First(a => a.Name == "ReactiveUI"));
        var raiseAndSetIfChanged = ModuleDefinition.ImportReference(reactiveUi.MainModule
            .GetType("ReactiveUI.IReactiveObjectExtensions").Methods.Single(m => m.Name == "RaiseAndSetIfChanged"));

        foreach (var type in ModuleDefinition.GetTypes().Where(IsReactiveObject))
        foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")))
        {
            var backingField = type.Fields.Single(f => f.Name == $"<{property.Name}>k__BackingField");
            var raise = new GenericInstanceMethod(raiseAndSetIfChanged);
            raise.GenericArguments.Add(type);
            raise.GenericArguments.Add(property.PropertyType);

            var body = property.SetMethod.Body;
            body.Instructions.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, backingField);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, raise);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
            WriteDebug($"[Reactive] {type.FullName}.{property.Name}");
        }
    }

    private static bool IsReactiveObject(TypeReference reference)
    {
        var type = reference?.Resolve();
        return type != null && (type.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject") || IsReactiveObject(type.BaseType));
    }

    public override IEnumerable<string> GetAssembliesForScanning() => Enumerable.Empty<string>();
}
