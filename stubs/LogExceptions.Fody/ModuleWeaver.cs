// Stand-in for the AOP package behind [LogExceptions]: the body of each method marked with an attribute named
// LogExceptionsAttribute is wrapped in
//     try { <body> } catch (Exception exception) { new LogExceptionsAttribute(<its arguments>).OnException("<method>", exception); }
// so that the attribute logs the exception and the method returns (a value-returning one gives its default).
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    public override void Execute()
    {
        var exceptionType = ModuleDefinition.ImportReference(FindTypeDefinition("System.Exception"));

        foreach (var method in ModuleDefinition.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody).ToList())
        {
            var attribute = method.CustomAttributes.FirstOrDefault(a => a.AttributeType.Name == "LogExceptionsAttribute");
            if (attribute != null)
                Wrap(method, attribute, exceptionType);
        }
    }

    private void Wrap(MethodDefinition method, CustomAttribute attribute, TypeReference exceptionType)
    {
        var body = method.Body;
        body.SimplifyMacros();
        var il = body.GetILProcessor();
        var isVoid = method.ReturnType.MetadataType == MetadataType.Void;
        var result = isVoid ? null : new VariableDefinition(method.ReturnType);
        var exception = new VariableDefinition(exceptionType);
        if (!isVoid)
            body.Variables.Add(result);
        body.Variables.Add(exception);
        body.InitLocals = true;

        var end = isVoid ? il.Create(OpCodes.Ret) : il.Create(OpCodes.Ldloc, result);
        foreach (var ret in body.Instructions.Where(i => i.OpCode == OpCodes.Ret).ToList())
        {
            if (isVoid)
            {
                ret.OpCode = OpCodes.Leave;
                ret.Operand = end;
            }
            else
            {
                ret.OpCode = OpCodes.Stloc;
                ret.Operand = result;
                il.InsertAfter(ret, il.Create(OpCodes.Leave, end));
            }
        }

        var tryStart = body.Instructions.First();
        var handlerStart = il.Create(OpCodes.Stloc, exception);
        il.Append(handlerStart);
        foreach (var argument in attribute.ConstructorArguments)
            il.Append(argument.Value is string text ? il.Create(OpCodes.Ldstr, text) : il.Create(OpCodes.Ldc_I4, (int)argument.Value));
        il.Append(il.Create(OpCodes.Newobj, ModuleDefinition.ImportReference(attribute.Constructor)));
        il.Append(il.Create(OpCodes.Ldstr, method.Name));
        il.Append(il.Create(OpCodes.Ldloc, exception));
        il.Append(il.Create(OpCodes.Callvirt, ModuleDefinition.ImportReference(
            attribute.AttributeType.Resolve().Methods.Single(m => m.Name == "OnException"))));
        il.Append(il.Create(OpCodes.Leave, end));
        il.Append(end);
        if (!isVoid)
            il.Append(il.Create(OpCodes.Ret));

        body.ExceptionHandlers.Add(new ExceptionHandler(ExceptionHandlerType.Catch)
        {
            TryStart = tryStart,
            TryEnd = handlerStart,
            HandlerStart = handlerStart,
            HandlerEnd = end,
            CatchType = exceptionType
        });
        body.OptimizeMacros();
        WriteDebug($"[LogExceptions] {method.FullName}");
    }

    public override IEnumerable<string> GetAssembliesForScanning() => new[] { "mscorlib", "netstandard" };
}
