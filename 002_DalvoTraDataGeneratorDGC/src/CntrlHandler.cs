namespace DalvoTra.DataGenerator.DGC
{
    
/// <summary>
/// Handler that receives a console control event type as an int and returns an int.
/// </summary>
public delegate int CntrlHandler(int eventType);
}//end of namespace DalvoTra
