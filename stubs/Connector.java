// Stand-in for the Java connector, which is no part of this project: listens on port 18080 until it is ended.
public class Connector {
    public static void main(String[] args) throws Exception {
        java.net.ServerSocket soket = new java.net.ServerSocket(18080);
        while (true) soket.accept().close();
    }
}
