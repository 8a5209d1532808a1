// Stand-in for the Mirror networking library's build step (not rebuilt): after Game.dll is
// compiled, each [Command] and [ClientRpc] method gets a queueing call at its top, so a call of it
// is delivered once the calling code is done, as a connection delivers it:
//     if (NetworkBehaviour.Queue_Call(this, "<method>", new object[] { args })) return;
// Methods that already have that call are skipped, so the tool can run on every build.
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

using ModuleDefinition module = ModuleDefinition.ReadModule(args[0], new ReaderParameters { ReadWrite = true, ReadSymbols = true });
AssemblyNameReference mirror = module.AssemblyReferences.First(a => a.Name == "Mirror");
TypeReference behaviour = new TypeReference("Mirror", "NetworkBehaviour", module, mirror);
MethodReference queueCall = new MethodReference("Queue_Call", module.TypeSystem.Boolean, behaviour);
queueCall.Parameters.Add(new ParameterDefinition(behaviour));
queueCall.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
queueCall.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));

bool changed = false;
foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods))
{
    if (!method.HasBody || !method.CustomAttributes.Any(a => a.AttributeType.FullName is "Mirror.CommandAttribute" or "Mirror.ClientRpcAttribute")) continue;
    if (method.Body.Instructions.Any(i => i.Operand is MethodReference m && m.Name == queueCall.Name && m.DeclaringType.FullName == behaviour.FullName)) continue;

    ILProcessor il = method.Body.GetILProcessor();
    Instruction body = method.Body.Instructions[0];
    void Insert(Instruction i) => il.InsertBefore(body, i);
    Insert(il.Create(OpCodes.Ldarg_0));
    Insert(il.Create(OpCodes.Ldstr, method.Name));
    Insert(il.Create(OpCodes.Ldc_I4, method.Parameters.Count));
    Insert(il.Create(OpCodes.Newarr, module.TypeSystem.Object));
    foreach (ParameterDefinition p in method.Parameters)
    {
        Insert(il.Create(OpCodes.Dup));
        Insert(il.Create(OpCodes.Ldc_I4, p.Index));
        Insert(il.Create(OpCodes.Ldarg, p));
        if (p.ParameterType.IsValueType) Insert(il.Create(OpCodes.Box, p.ParameterType));
        Insert(il.Create(OpCodes.Stelem_Ref));
    }
    Insert(il.Create(OpCodes.Call, queueCall));
    Insert(il.Create(OpCodes.Brfalse, body));
    Insert(il.Create(OpCodes.Ret));
    changed = true;
}
if (changed) module.Write(new WriterParameters { WriteSymbols = true });
