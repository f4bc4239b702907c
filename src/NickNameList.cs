public class NickNameList {
  public static string[] nameList = {
    "Bobo", "Zibble", "Mufi", "Krato", "Pelin", "Dorko", "Vuzz", "Tamsi", "Quibo", "Ralo",
    "Nimzy", "Fexo", "Gubba", "Lirra", "Moxel", "Pindo", "Suzo", "Trikk", "Ulmo", "Wexi",
    "Yolo", "Zarn", "Blip", "Cramo", "Dilsy", "Erko", "Fizzo", "Grumb", "Hoxa", "Jibo"
  };
}
