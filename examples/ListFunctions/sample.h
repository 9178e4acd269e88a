typedef unsigned int count_t;

enum color { RED, GREEN = 5, BLUE = -1 };

struct node
{
    int value;
    char name[16];
    struct node *next;
};

int add(int a, int b);
void paint(struct node *head, enum color color, count_t times);
#ifdef WITH_LOG
void log_message(const char *text);
#endif
