/*
 * Lets the user tick sales statuses. On load it fetches the sales-module statuses with the given
 * API token and marks those whose ID appears in the initial selection. Salvar stores the ticked
 * IDs in SituacoesSelecionadasRetorno and closes the window. Closing any other way leaves that
 * property null, which the caller treats as no change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Bling.Core.Services.Situacao;

using MessageBox = System.Windows.MessageBox;

namespace BlingConfigurador.Views;

/// <summary>
/// Interaction logic for SituacoesView.xaml
/// </summary>
public partial class SituacoesView : Window, INotifyPropertyChanged
{
    /// <summary>
    /// Starts true so the window shows as loading until the list arrives; if the request throws, it
    /// stays true.
    /// </summary>
    public bool Carregando { get; private set; } = true;

    public List<SituacaoSelecao> Situacoes { get; private set; } = [];
    public double[]? SituacoesSelecionadasRetorno { get; private set; }

    public event PropertyChangedEventHandler PropertyChanged;

    string _apiKey = string.Empty;
    double[] _situacoesSelecionadasInicial = [];

    public SituacoesView(string apiToken, double[] situacoesSelecionadas)
    {
        InitializeComponent();
        _apiKey = apiToken;
        _situacoesSelecionadasInicial = situacoesSelecionadas;
    }

    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            await CarregaSituacoes();
        }
        catch (Exception ex)
        {
            // Any failure from the request is only shown as a message, and Situacoes keeps its
            // empty list.
            MessageBox.Show("Erro ao carregar situações.\n\nDetalhes: " + ex.Message);
        }
    }

    async Task CarregaSituacoes()
    {
        Carregando = true;

        var repository = new SituacaoRepository(_apiKey, null);
        var situacoes = await repository.GetAll(eTipoModuloSituacao.Venda);

        Situacoes = situacoes
        .Select(s => new SituacaoSelecao()
        {
            Situacao = s,
            Selecionada = _situacoesSelecionadasInicial.Contains(s.ID)
        })
        .ToList();

        Carregando = false;
    }

    private void Salvar_Click(object sender, RoutedEventArgs e)
    {
        // Example: with statuses 6, 9 and 15 listed and only 9 and 15 ticked, the result is [9,
        // 15], in list order.
        SituacoesSelecionadasRetorno = Situacoes
            .Where(s => s.Selecionada)
            .Select(s => s.Situacao.ID)
            .ToArray();

        Close();
    }
}

/// <summary>
/// Pairs one fetched status with the checkbox state bound to it in the list.
/// </summary>
public class SituacaoSelecao : INotifyPropertyChanged
{
    public required Situacao Situacao { get; set; }

    public bool Selecionada { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;
}
