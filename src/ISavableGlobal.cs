/// <summary>
/// Marks a singleton saved in the global save file. SaveFile finds the implementers by reflection
/// and calls their public static instance, GetSaveDictGlobal() and LoadSaveDictGlobal(SaveDict).
/// </summary>
public interface ISavableGlobal {
}
