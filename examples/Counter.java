package demo;

public class Counter {
    private int count;
    private String name = "counter";

    public Counter(int start) {
        count = start;
    }

    public int next() {
        for (int i = 0; i < 3; i++) {
            count++;
        }
        System.out.println(name);
        return count;
    }
}
