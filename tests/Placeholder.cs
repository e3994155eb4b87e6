public class Placeholder{}
