/// <summary>
/// Marks a singleton saved in the save file of the current world. SaveFile finds the implementers
/// by reflection and calls their public static instance, GetSaveDictLocal() and
/// LoadSaveDictLocal(SaveDict).
/// </summary>
public interface ISavableLocal {
}
