/// <summary>
/// Plain record linking a device's gcmId to an id and userId.
/// </summary>
public class DeviceS {
	public int id;
	public int userId;
	public string gcmId;
}
