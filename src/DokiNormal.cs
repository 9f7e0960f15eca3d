/// <summary>
/// Handicap with no effect: Init accepts every call, Execute does nothing and the description is
/// empty.
/// </summary>
public class DokiNormal : IHandicap {
	public DokiNormal(){}

	// Methodes
	public bool Init(string[] parameters, int duration, Player player){
		return true;
	}

	public object[] Execute(object[] parameters, Handicapable currentObject){
		return null;
	}

	public string GetDescription(){
		return string.Empty;
	}
}
